// Replacement for BestHTTP's HTTP response (BestHTTP.HTTPResponse), over System.Net.Http: only the members the game calls.
using System.Text;

namespace BestHTTP
{
    public sealed class HTTPResponse
    {
        private string _dataAsText;

        internal HTTPResponse(int statusCode, byte[] data)
        {
            StatusCode = statusCode;
            Data = data ?? new byte[0];
        }

        public int StatusCode { get; }

        // As BestHTTP: a 2xx status, or 304 Not Modified.
        public bool IsSuccess
        {
            get { return (StatusCode >= 200 && StatusCode < 300) || StatusCode == 304; }
        }

        public byte[] Data { get; }

        // The body as UTF-8 text.
        public string DataAsText
        {
            get { return _dataAsText ?? (_dataAsText = Encoding.UTF8.GetString(Data)); }
        }
    }
}
