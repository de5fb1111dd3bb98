// Replacement for BestHTTP's HTTP request (BestHTTP.HTTPRequest, HTTPMethods, HTTPRequestStates, OnRequestFinishedDelegate),
// over System.Net.Http: only the members the game calls. Send() runs the request in the background; the callback runs on the
// main thread (UnityEngine.PlayerLoop.Post), as BestHTTP calls it inside Unity.
using System;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using BestHTTP.Forms;
using UnityEngine;

namespace BestHTTP
{
    public delegate void OnRequestFinishedDelegate(HTTPRequest originalRequest, HTTPResponse response);

    public enum HTTPMethods
    {
        Get,
        Post
    }

    public enum HTTPRequestStates
    {
        Initial,
        Queued,
        Processing,
        Finished,
        Error,
        Aborted,
        ConnectionTimedOut,
        TimedOut
    }

    public sealed class HTTPRequest
    {
        private HTTPFormBase _form;

        public HTTPRequest(Uri uri, HTTPMethods methodType, OnRequestFinishedDelegate callback)
        {
            Uri = uri;
            MethodType = methodType;
            Callback = callback;
        }

        public Uri Uri { get; }

        public HTTPMethods MethodType { get; }

        public OnRequestFinishedDelegate Callback { get; set; }

        // Finished when an answer came (whatever its status code), else Error, ConnectionTimedOut or TimedOut.
        public HTTPRequestStates State { get; private set; } = HTTPRequestStates.Initial;

        // Time allowed to open the connection; BestHTTP's default.
        public TimeSpan ConnectTimeout { get; set; } = TimeSpan.FromSeconds(20);

        // Time allowed for the whole request; BestHTTP's default.
        public TimeSpan Timeout { get; set; } = TimeSpan.FromSeconds(60);

        public HTTPResponse Response { get; private set; }

        public Exception Exception { get; private set; }

        public void SetForm(HTTPFormBase form)
        {
            _form = form;
        }

        public HTTPRequest Send()
        {
            State = HTTPRequestStates.Queued;
            var message = new HttpRequestMessage(MethodType == HTTPMethods.Post ? HttpMethod.Post : HttpMethod.Get, Uri);
            if (_form != null)
            {
                message.Content = _form.CreateContent();
            }
            var connectTimeout = ConnectTimeout;
            var timeout = Timeout;
            Task.Run(() => Run(message, connectTimeout, timeout));
            return this;
        }

        private async Task Run(HttpRequestMessage message, TimeSpan connectTimeout, TimeSpan timeout)
        {
            var state = HTTPRequestStates.Finished;
            HTTPResponse response = null;
            Exception exception = null;
            using (var timeoutSource = new CancellationTokenSource(timeout))
            using (var client = new HttpClient(CreateHandler(connectTimeout)))
            {
                client.Timeout = System.Threading.Timeout.InfiniteTimeSpan;
                try
                {
                    using (var answer = await client.SendAsync(message, timeoutSource.Token).ConfigureAwait(false))
                    {
                        var data = await answer.Content.ReadAsByteArrayAsync().ConfigureAwait(false);
                        response = new HTTPResponse((int)answer.StatusCode, data);
                    }
                }
                catch (Exception e) when (timeoutSource.IsCancellationRequested)
                {
                    state = HTTPRequestStates.TimedOut;
                    exception = e;
                }
                catch (OperationCanceledException e)
                {
                    // Not our whole-request timeout: the handler gave up opening the connection.
                    state = HTTPRequestStates.ConnectionTimedOut;
                    exception = e;
                }
                catch (Exception e)
                {
                    state = HTTPRequestStates.Error;
                    exception = e;
                }
                finally
                {
                    message.Dispose();
                }
            }

            PlayerLoop.Post(() =>
            {
                State = state;
                Response = response;
                Exception = exception;
                if (exception != null)
                {
                    Debug.LogWarning("HTTPRequest " + Uri + ": " + state + " (" + exception.GetBaseException().Message + ")");
                }
                if (Callback != null)
                {
                    Callback(this, response);
                }
            });
        }

        // The runtime's SocketsHttpHandler has a connect timeout; netstandard2.0 does not name that type, so it is looked up.
        // Without it the whole-request Timeout still applies.
        private static HttpMessageHandler CreateHandler(TimeSpan connectTimeout)
        {
            var type = Type.GetType("System.Net.Http.SocketsHttpHandler, System.Net.Http", false);
            var property = type == null ? null : type.GetProperty("ConnectTimeout");
            if (property == null)
            {
                return new HttpClientHandler();
            }
            var handler = (HttpMessageHandler)Activator.CreateInstance(type);
            property.SetValue(handler, connectTimeout);
            return handler;
        }
    }
}
