using System;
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
}
