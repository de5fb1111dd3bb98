/*
 * Carries HTTP-style requests and pushed server events over one Socket.IO WebSocket connection,
 * held in a static instance that Init must create before any static method is used.
 * DoSendHttpRequest adds model version fields to non-GET requests. It answers from the cache while
 * an entry is unexpired. Otherwise it registers the request under a fresh id with a timeout timer
 * and emits it, adding if-none-match when a cached etag exists. OnHttpResponse matches the reply
 * by id, cancels the timer, then replays the cached response for a 304 or stores and forwards the
 * new one.
 */
using System;
using System.Collections.Generic;
using BestHTTP.SocketIO;
using BestHTTP.SocketIO.Events;
using BestHTTP.SocketIO.Transports;
using drataVio.core.actions;
using drataVio.core.caching;
using drataVio.core.serverEvent;
using drataVio.models;
using drataVio.models.types;
using scene.ui;
using Newtonsoft.Json;
using Newtonsoft.Json.Converters;
using UnityEngine;

namespace drataVio.core
{
    public class SocketConnection
    {
        /// <summary>
        /// Called with a decoded reply, a cached response, or null when the request timed out.
        /// </summary>
        public delegate void HttpSocketResponseDelegate(HttpSocketResponse httpSocketResponse);

        /// <summary>
        /// Runs after the first successful InitApp following Init, and is then cleared.
        /// </summary>
        public delegate void OnFullyInit();

        private static SocketConnection _instance;

        private readonly SocketManager _manager;

        /// <summary>
        /// Used only for decoding inbound payloads: nulls are skipped, unknown JSON members raise
        /// errors, and $type names go through a Binder built on AbstractUpdate.DEFAULT_MAPPINGS.
        /// Outgoing requests are serialized with default JsonConvert settings instead.
        /// </summary>
        private readonly JsonSerializerSettings _jsonSettings;

        /// <summary>
        /// Requests awaiting a reply, keyed by request id; an entry leaves either when its reply
        /// arrives or when its timeout fires.
        /// </summary>
        private readonly Dictionary<int, RequestInfo> _waitingRequests = new Dictionary<int, RequestInfo>();
        private readonly SocketHttpCacheInterface _cache;
        /// <summary>
        /// Pre-incremented in DoSendHttpRequest, so the first request gets id 1.
        /// </summary>
        private int _lastRequestID;
        private OnFullyInit _onFullyInit;

        /// <summary>
        /// Starts true, so the constructor's initial call emits nothing when global chat is enabled
        /// and emits leaveRoom when it is disabled.
        /// </summary>
        private bool _inGlobal = true;

        public SocketConnection(Uri baseUrl)
        {
            // The path is resolved relative to baseUrl by Uri rules, so a base without a trailing
            // slash loses its last path segment.
            _manager = new SocketManager(
                new Uri(baseUrl, "socket.io/"),
                new SocketOptions { ConnectWith = TransportTypes.WebSocket });

            // Payloads stay undecoded so the handlers can deserialize the raw JSON with
            // _jsonSettings and the cache can store it unchanged.
            _manager.Socket.AutoDecodePayload = false;

            _jsonSettings = new JsonSerializerSettings
            {
                NullValueHandling = NullValueHandling.Ignore,
                MissingMemberHandling = MissingMemberHandling.Error,
                TypeNameHandling = TypeNameHandling.Auto,
                Binder = new drataVio.core.actions.Binder(AbstractUpdate.DEFAULT_MAPPINGS)
            };

            // On every connect, including reconnects, InitApp is sent the handshake id prefixed
            // with /#; the callback inside fires _onFullyInit at most once because it is nulled
            // after use.
            _manager.Socket
                .On(
                    SocketIOEventTypes.Connect,
                    (socket, packet, args) =>
                        new InitApp($"/#{_manager.Handshake.Sid}")
                        .Run(_ =>
                        {
                            if (_onFullyInit != null)
                            {
                                _onFullyInit();
                                _onFullyInit = null;
                            }
                        })
                );

            _manager.Socket.On("serverEvents", OnServerEvents);
            _manager.Socket.On("httpResponse", OnHttpResponse);

            _cache = SocketHttpCache.GetCacheService();
            // Subscribing and then applying the current value brings room membership in line with
            // the setting right away and on each later change.
            Settings.CHAT_GLOBAL.Changed += OnChatGlobalChanged;
            OnChatGlobalChanged(Settings.CHAT_GLOBAL.IsEnabled());
        }

        public static void Init(Uri baseUrl, OnFullyInit onFullyInit)
        {
            _instance = new SocketConnection(baseUrl);
            // The callback is attached after construction and is read only inside the Connect
            // handler.
            _instance._onFullyInit = onFullyInit;
        }

        private void OnChatGlobalChanged(bool isEnabled)
        {
            if (isEnabled)
            {
                JoinGlobal();
            }
            else
            {
                LeaveGlobal();
            }
        }

        private void LeaveGlobal()
        {
            if (_inGlobal)
            {
                _inGlobal = false;
                _manager.Socket.Emit("leaveRoom", "global");
            }
        }

        private void JoinGlobal()
        {
            if (!_inGlobal)
            {
                _inGlobal = true;
                _manager.Socket.Emit("joinRoom", "global");
            }
        }

        public static bool IsConnected()
        {
            return _instance._manager.Socket.IsOpen;
        }

        public static void SendHttpRequest<T>(RequestAction<T> action, HttpSocketResponseDelegate httpResponseDelegate)
            where T : Result
        {
            _instance.DoSendHttpRequest(action, httpResponseDelegate);
        }

        private void DoSendHttpRequest<T>(RequestAction<T> action, HttpSocketResponseDelegate httpResponseDelegate)
            where T : Result
        {
            int requestID = ++_lastRequestID;
            if (action.GetHttpMethod() != HttpMethod.Get)
            {
                // Each model's current version is sent, or -1 when that model isn't loaded; w is
                // always -1.
                action.AddField("i", Models.i18n == null ? -1 : Models.i18n.version);
                action.AddField("c", Models.con == null ? -1 : Models.con.version);
                action.AddField("a", Models.all == null ? -1 : Models.all.version);
                action.AddField("u", Models.user == null ? -1 : Models.user.version);
                action.AddField("t", Models.town == null ? -1 : Models.town.version);
                action.AddField("m", Models.map == null ? -1 : Models.map.version);
                action.AddField("g", Models.group == null ? -1 : Models.group.version);
                action.AddField("w", -1);
            }

            // The action itself is the cache key, and the same object is later kept in RequestInfo
            // for 304 lookups.
            var cacheEntity = _cache.TryGetCacheEntity(action);
            if (cacheEntity != null)
            {
                // An unexpired entry answers synchronously, with no timer, no pending entry and no
                // socket traffic.
                if (cacheEntity.expires > DateTime.UtcNow)
                {
                    Debug.Log("expires hit for " + action.GetIdentifier() +
                              ", valid till " + cacheEntity.expires + ", now = " + DateTime.UtcNow);
                    httpResponseDelegate(cacheEntity.GetResponse());
                    return;
                }
            }

            // The timer exists before the request is emitted. If it fires first, it drops the
            // pending entry and reports null, so any later reply for that id only logs an error.
            var timeOutTimer = TimerController.RegisterTimer(
                App.ServerNow.Add(App.REQUEST_TIMEOUT), () =>
                {
                    _waitingRequests.Remove(requestID);
                    httpResponseDelegate(null);
                    Debug.LogError(string.Format("request ({0}) timeouted", requestID));
                });

            // With an etag the request is sent for revalidation; a 304 reply then replays the
            // cached body.
            if (cacheEntity != null && !string.IsNullOrEmpty(cacheEntity.etag))
            {
                Debug.Log("etag hit for " + action.GetIdentifier() + ", validating...");
                action.AddHeader("if-none-match", cacheEntity.etag);
                _waitingRequests.Add(requestID, new RequestInfo(action, httpResponseDelegate, timeOutTimer));
                _manager.Socket.Emit("httpRequest",
                    JsonConvert.SerializeObject(new HttpSocketRequest<T>(requestID, action)));
            }
            else
            {
                // An expired entry without an etag is treated like no entry and sent as a plain
                // request.
                if (cacheEntity != null)
                {
                    Debug.Log("stale hit for " + action.GetIdentifier() + ", ignoring");
                }
                _waitingRequests.Add(requestID, new RequestInfo(action, httpResponseDelegate, timeOutTimer));
                _manager.Socket.Emit("httpRequest",
                    JsonConvert.SerializeObject(new HttpSocketRequest<T>(requestID, action)));
            }
        }

        private void OnHttpResponse(Socket socket, Packet packet, params object[] args)
        {
            var rawResponse = packet.RemoveEventName(true);
            var httpSocketResponse = DecodeSocketResponse<HttpSocketResponse>(rawResponse);

            RequestInfo requestInfo;
            // An id that is not found belongs to a request that already timed out; its reply is
            // dropped.
            if (_waitingRequests.TryGetValue(httpSocketResponse.requestID, out requestInfo))
            {
                TimerController.DeregisterTimer(requestInfo.timeOutTimer);
                _waitingRequests.Remove(httpSocketResponse.requestID);
                // A 304 must have an empty body and a cached entry that is not itself a 304; any
                // other combination throws.
                if (httpSocketResponse.statusCode == 304)
                {
                    Debug.Log("... up-to-date");
                    if (httpSocketResponse.response != null && httpSocketResponse.response.Length > 0)
                    {
                        throw new InvalidOperationException("statusCode = 304, but response non-empty");
                    }

                    var cachedResponse = _cache.TryGetCacheEntity(requestInfo.cacheable);
                    if (cachedResponse == null)
                    {
                        throw new InvalidOperationException("statusCode = 304, but no cacheEntity");
                    }

                    HttpSocketResponse response = cachedResponse.GetResponse();
                    if (response.statusCode == 304)
                    {
                        throw new InvalidOperationException("statusCode = 304, and dito for cachedResponse");
                    }

                    requestInfo.responseDelegate(response);
                }
                else
                {
                    // Every non-304 reply, whatever its status, is passed to the cache together
                    // with its raw payload before the caller sees it.
                    _cache.Store(requestInfo.cacheable, httpSocketResponse, rawResponse);
                    requestInfo.responseDelegate(httpSocketResponse);
                }
            }
            else
            {
                Debug.LogError(string.Format("reseived already timeouted request ({0})",
                    httpSocketResponse.requestID));
            }
        }

        private void OnServerEvents(Socket socket, Packet packet, params object[] args)
        {
            // Events are decoded polymorphically through the binder and fired in list order.
            var eventList = DecodeSocketResponse<List<IServerEvent>>(packet.RemoveEventName(true));
            foreach (var evt in eventList)
            {
                evt.Fire();
            }
            if (UiController.overlay != null)
            {
                UiController.overlay.feedback.Show();
            }
        }

        /// <summary>
        /// Logs any deserialization exception and returns null in place of throwing.
        /// </summary>
        private T DecodeSocketResponse<T>(string packetPayload) where T : class
        {
            try
            {
                return JsonConvert.DeserializeObject<T>(packetPayload, _jsonSettings);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                return null;
            }
        }

        /// <summary>
        /// Wire shape of an outgoing request; method is the enum name, for example Post.
        /// </summary>
        private class HttpSocketRequest<T> where T : Result
        {
            public int requestID;
            public string method;
            public Dictionary<string, string> headers;
            public Dictionary<string, string> fields;

            public HttpSocketRequest(int _requestID, RequestAction<T> _action)
            {
                requestID = _requestID;
                method = _action.GetHttpMethod().ToString();
                headers = _action.GetHeaders();
                fields = _action.GetFields();
            }
        }

        /// <summary>
        /// The response field holds gzip bytes. GetDecompressedResponse returns an empty string for
        /// null and otherwise UTF-8 text via Utilities.Unzip.
        /// </summary>
        [Serializable]
        public class HttpSocketResponse
        {
            public int requestID;
            public int statusCode;
            public Dictionary<string, string> headers;
            public byte[] response;

            public string GetDecompressedResponse()
            {
                return response == null ? string.Empty : Utilities.Unzip(response);
            }
        }

        /// <summary>
        /// Pending-request state; cacheable is the original action, so a 304 can find the same
        /// cache entry.
        /// </summary>
        private class RequestInfo
        {
            public SocketHttpCacheable cacheable;
            public HttpSocketResponseDelegate responseDelegate;
            public TimerController.Timer timeOutTimer;

            public RequestInfo(SocketHttpCacheable _cacheable, HttpSocketResponseDelegate _responseDelegate,
                TimerController.Timer _timeOutTimer)
            {
                cacheable = _cacheable;
                responseDelegate = _responseDelegate;
                timeOutTimer = _timeOutTimer;
            }
        }
    }
}
