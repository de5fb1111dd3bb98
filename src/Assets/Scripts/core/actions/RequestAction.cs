/*
 * A server request that collects fields and headers, exposes what caching needs through
 * SocketHttpCacheable, and receives its outcome through separate HTTP-error, JSON-error, error and
 * success callbacks.
 */
using System;
using drataVio.core.caching;

namespace drataVio.core.actions
{
    public interface RequestAction<T> : SocketHttpCacheable where T : Result
    {
        void AddField(string fieldName, string value);
        void AddField(string fieldName, int value);
        void AddField(string fieldName, bool value);
        void AddHeader(string headerName, string value);

        void OnHttpError(SocketConnection.HttpSocketResponse response);
        void OnJsonError(Exception exception);
        void OnError(Response<T> response);
        void OnSuccess(Response<T> response);
    }
}
