/*
 * Lists what a request exposes for sending and caching; GetIdentifier supplies the key the cache
 * files entries under.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace drataVio.core.caching
{
    public interface SocketHttpCacheable
    {
        SerializationBinder GetBinder();
        Dictionary<string, string> GetFields();
        Dictionary<string, string> GetHeaders();
        string GetIdentifier();
        HttpMethod GetHttpMethod();
    }
}
