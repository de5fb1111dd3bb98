/*
 * Base for actions that are also their own error handlers. Subclasses implement the HTTP, JSON and
 * response error callbacks, while the shared part supplies POST, mutable field and header
 * dictionaries, an empty identifier, and a binder over AbstractUpdate.DEFAULT_MAPPINGS. OnSuccess
 * only calls OnComplete, which is empty.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;
using drataVio.core.caching;

namespace drataVio.core.actions
{
    public abstract partial class AbstractErrorHandler<T> : SocketHttpCacheable, RequestAction<T> where T : Result
    {
        public abstract void OnHttpError(SocketConnection.HttpSocketResponse response);

        public abstract void OnJsonError(Exception exception);

        public abstract void OnError(Response<T> response);

        public void OnComplete()
        {
        }
    }

    // The request side of an error handler: it describes no request of its own, so it is never cached.
    public abstract partial class AbstractErrorHandler<T>
    {
        private readonly Dictionary<string, string> _fields = new Dictionary<string, string>();
        private readonly Dictionary<string, string> _headers = new Dictionary<string, string>();

        public SerializationBinder GetBinder()
        {
            // Builds a new Binder on every call instead of reusing AbstractUpdate.DEFAULT_BINDER.
            return new Binder(AbstractUpdate.DEFAULT_MAPPINGS);
        }

        public Dictionary<string, string> GetFields()
        {
            // Returns the live dictionary, so HttpSocketRequest sends whatever fields were added
            // before the request was emitted.
            return _fields;
        }

        public Dictionary<string, string> GetHeaders()
        {
            return _headers;
        }

        public string GetIdentifier()
        {
            return string.Empty;
        }

        public HttpMethod GetHttpMethod()
        {
            return HttpMethod.Post;
        }

        public void AddField(string fieldName, string value)
        {
            // A later value for the same name overwrites the earlier one, so the version fields
            // SocketConnection adds replace any set under those names.
            _fields[fieldName] = value;
        }

        public void AddField(string fieldName, int value)
        {
            // Ints become decimal text, for example -1 becomes "-1"; bools become "1" or "0".
            AddField(fieldName, value + "");
        }

        public void AddField(string fieldName, bool value)
        {
            AddField(fieldName, value ? "1" : "0");
        }

        public void AddHeader(string headerName, string value)
        {
            _headers[headerName] = value;
        }

        public void OnSuccess(Response<T> response)
        {
            OnComplete();
        }
    }
}
