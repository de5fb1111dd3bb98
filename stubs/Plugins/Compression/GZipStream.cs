// Replacement for Unity.IO.Compression (the GZipStream port Unity projects used because Unity's Mono lacked a working one),
// over System.IO.Compression: only the members the game calls.
using System.IO;

namespace Unity.IO.Compression
{
    public enum CompressionMode
    {
        Decompress = 0,
        Compress = 1
    }

    public class GZipStream : System.IO.Compression.GZipStream
    {
        public GZipStream(Stream stream, CompressionMode mode)
            : base(stream, mode == CompressionMode.Compress
                ? System.IO.Compression.CompressionMode.Compress
                : System.IO.Compression.CompressionMode.Decompress)
        {
        }
    }
}
