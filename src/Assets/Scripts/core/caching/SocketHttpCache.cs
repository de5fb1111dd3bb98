/*
 * GetCacheService returns one shared instance, created on first use. Store keeps only 2xx
 * responses whose request has an identifier and that carry an etag or a future expiry; other
 * successful responses remove any old entry. TryGetCacheEntity looks entries up by the same
 * identifier.
 */
using System;
using System.Collections.Generic;
using System.Globalization;

namespace drataVio.core.caching
{
    // Keeps the answers of GET actions by their identifier, with the expires and etag headers they came with.
    public class SocketHttpCache : SocketHttpCacheInterface
    {
        private static SocketHttpCache _instance;

        private readonly Dictionary<string, SocketHttpCacheEntity> _entities = new Dictionary<string, SocketHttpCacheEntity>();

        public static SocketHttpCacheInterface GetCacheService()
        {
            return _instance ?? (_instance = new SocketHttpCache());
        }

        public SocketHttpCacheEntity TryGetCacheEntity(SocketHttpCacheable cacheable)
        {
            SocketHttpCacheEntity entity;
            var identifier = cacheable.GetIdentifier();
            // Requests without an identifier are never cached, so the lookup returns null for
            // them.
            if (string.IsNullOrEmpty(identifier) || !_entities.TryGetValue(identifier, out entity))
            {
                return null;
            }
            return entity;
        }

        public void Store(SocketHttpCacheable cacheable, SocketConnection.HttpSocketResponse response, string rawResponse)
        {
            var identifier = cacheable.GetIdentifier();
            // Responses outside 200–299 leave any existing entry untouched.
            if (string.IsNullOrEmpty(identifier) || response.statusCode < 200 || response.statusCode > 299)
            {
                return;
            }

            var etag = GetHeader(response, "etag");
            DateTime expires;
            // The expiry is read as UTC. A missing or unreadable expires header becomes MinValue,
            // which counts as already expired.
            if (!DateTime.TryParse(GetHeader(response, "expires"), CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out expires))
            {
                expires = DateTime.MinValue;
            }

            // A response with no etag whose expiry has passed removes the entry, so an outdated
            // answer is not kept. With an etag, the response is stored even when it has expired.
            if (string.IsNullOrEmpty(etag) && expires <= DateTime.UtcNow)
            {
                _entities.Remove(identifier);
                return;
            }
            _entities[identifier] = new SocketHttpCacheEntity(response, expires, etag);
        }

        private static string GetHeader(SocketConnection.HttpSocketResponse response, string name)
        {
            if (response.headers != null)
            {
                foreach (var header in response.headers)
                {
                    // Header names are compared without regard to case, and the first match wins.
                    if (string.Equals(header.Key, name, StringComparison.OrdinalIgnoreCase))
                    {
                        return header.Value;
                    }
                }
            }
            return null;
        }
    }
}
