// Part of the Unity engine stand-in: WWW, a real HTTP GET (System.Net.Http) done on a background task.
using System;
using System.Collections;
using System.IO;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    // A coroutine waits for it with `yield return www`: WWW is an IEnumerator whose MoveNext() answers true (keep waiting)
    // until the download is done.
    public class WWW : IEnumerator, IDisposable
    {
        private static readonly HttpClient Client = new HttpClient();

        private volatile bool _isDone;
        private byte[] _bytes = new byte[0];
        private string _error;

        public WWW(string url)
        {
            this.url = url;
            Task.Run(() => Download(url));
        }

        public string url { get; private set; }

        public bool isDone
        {
            get { return _isDone; }
        }

        // null when the download succeeded; otherwise what went wrong (for an HTTP error, its status, e.g. "404 Not Found").
        public string error
        {
            get { return _isDone ? _error : null; }
        }

        public byte[] bytes
        {
            get { return _isDone ? _bytes : new byte[0]; }
        }

        public string text
        {
            get { return Encoding.UTF8.GetString(bytes); }
        }

        public float progress
        {
            get { return _isDone ? 1f : 0f; }
        }

        // A new texture of the downloaded image (PNG or JPEG).
        public Texture2D texture
        {
            get
            {
                var tex = new Texture2D(2, 2);
                LoadImageIntoTexture(tex);
                return tex;
            }
        }

        // As in Unity: the texture takes the downloaded image; data that is no image leaves an 8x8 texture.
        public void LoadImageIntoTexture(Texture2D tex)
        {
            if (tex == null)
            {
                return;
            }
            if (!tex.LoadImage(bytes))
            {
                tex.width = 8;
                tex.height = 8;
            }
        }

        private async Task Download(string address)
        {
            try
            {
                Uri uri;
                if (Uri.TryCreate(address, UriKind.Absolute, out uri) && uri.IsFile)
                {
                    _bytes = File.ReadAllBytes(uri.LocalPath);
                }
                else
                {
                    using (var response = await Client.GetAsync(address).ConfigureAwait(false))
                    {
                        _bytes = await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false) ?? new byte[0];
                        if (!response.IsSuccessStatusCode)
                        {
                            _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                var inner = e;
                while (inner.InnerException != null)
                {
                    inner = inner.InnerException;
                }
                _error = inner.Message;
            }
            finally
            {
                _isDone = true;
            }
        }

        // Unity's URL escaping: UTF-8 bytes, a space as '+', reserved and non-printable bytes as %xx (lower-case hex).
        public static string EscapeURL(string s)
        {
            if (s == null)
            {
                return null;
            }
            const string forbidden = "@&;:<>=?\"'/\\!#%+$,{}|^[]`";
            var sb = new StringBuilder();
            foreach (var b in Encoding.UTF8.GetBytes(s))
            {
                if (b == (byte)' ')
                {
                    sb.Append('+');
                }
                else if (b < 32 || b > 126 || forbidden.IndexOf((char)b) >= 0)
                {
                    sb.Append('%').Append(b.ToString("x2"));
                }
                else
                {
                    sb.Append((char)b);
                }
            }
            return sb.ToString();
        }

        public static string UnEscapeURL(string s)
        {
            return s == null ? null : Uri.UnescapeDataString(s.Replace('+', ' '));
        }

        // The coroutine runner keeps waiting while MoveNext answers true.
        object IEnumerator.Current
        {
            get { return null; }
        }

        bool IEnumerator.MoveNext()
        {
            return !_isDone;
        }

        void IEnumerator.Reset()
        {
        }

        public void Dispose()
        {
        }
    }
}
