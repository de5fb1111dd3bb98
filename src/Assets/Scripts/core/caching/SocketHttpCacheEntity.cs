/*
 * A cached response stored with its expiry time in UTC (MinValue when none was given) and its
 * etag. The response is fixed, while expires and etag are public fields.
 */
using System;

namespace drataVio.core.caching
{
    public class SocketHttpCacheEntity
    {
        public DateTime expires;
        public string etag;
        private readonly SocketConnection.HttpSocketResponse _response;

        public SocketHttpCacheEntity(SocketConnection.HttpSocketResponse response, DateTime expires, string etag)
        {
            _response = response;
            this.expires = expires;
            this.etag = etag;
        }

        public SocketConnection.HttpSocketResponse GetResponse()
        {
            return _response;
        }
    }
}
