// Replacement for BestHTTP's Socket.IO socket (BestHTTP.SocketIO.Socket), over the NuGet package SocketIOClient 3.0.6: only the
// members the game calls. Handlers run on the main thread (UnityEngine.PlayerLoop.Post), as BestHTTP calls them inside Unity;
// what is emitted before the connection is open is sent, in order, once it is.
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BestHTTP.SocketIO.Events;
using UnityEngine;
using SocketIOClientSocket = SocketIOClient.SocketIO;

namespace BestHTTP.SocketIO
{
    public sealed class Socket
    {
        private readonly SocketIOClientSocket _client;
        private readonly Dictionary<string, List<SocketIOCallback>> _handlers = new Dictionary<string, List<SocketIOCallback>>();

        // Guarded by _sendLock: the sends waiting for the connection, whether it is open, the chain that keeps sends in order.
        private readonly object _sendLock = new object();
        private readonly List<KeyValuePair<string, object[]>> _pending = new List<KeyValuePair<string, object[]>>();
        private bool _wireOpen;
        private Task _sendChain = Task.FromResult(true);

        internal Socket(SocketManager manager, SocketIOClientSocket client)
        {
            Manager = manager;
            _client = client;
        }

        internal SocketManager Manager { get; }

        // Whether the connection is open, as the main thread has been told.
        public bool IsOpen { get; private set; }

        // When on, a handler's args are the event's arguments decoded; the game turns it off and reads the Packet.
        public bool AutoDecodePayload { get; set; } = true;

        public void On(SocketIOEventTypes type, SocketIOCallback callback)
        {
            On(EventNameOf(type), callback);
        }

        public void On(string eventName, SocketIOCallback callback)
        {
            List<SocketIOCallback> list;
            if (!_handlers.TryGetValue(eventName, out list))
            {
                list = new List<SocketIOCallback>();
                _handlers.Add(eventName, list);
                if (eventName != "connect" && eventName != "disconnect" && eventName != "error")
                {
                    // SocketIOClient's own handler of the event (its OnAny misses events with binary attachments).
                    _client.On(eventName, response => OnWireEvent(eventName, Packet.ArgumentTexts(response)));
                }
            }
            list.Add(callback);
        }

        // Sends the event with its arguments (a string goes as a JSON string); before the connection is open it waits.
        public Socket Emit(string eventName, params object[] args)
        {
            args = args ?? new object[0];
            lock (_sendLock)
            {
                if (_wireOpen)
                {
                    Send(eventName, args);
                }
                else
                {
                    _pending.Add(new KeyValuePair<string, object[]>(eventName, args));
                }
            }
            return this;
        }

        private void Send(string eventName, object[] args)
        {
            _sendChain = _sendChain.ContinueWith(async _ =>
            {
                try
                {
                    await _client.EmitAsync(eventName, args).ConfigureAwait(false);
                }
                catch (Exception e)
                {
                    PlayerLoop.Post(() => Debug.LogWarning("SocketIO: sending " + eventName + " failed: " + e.Message));
                }
            }, TaskScheduler.Default).Unwrap();
        }

        private static string EventNameOf(SocketIOEventTypes type)
        {
            switch (type)
            {
                case SocketIOEventTypes.Connect:
                    return "connect";
                case SocketIOEventTypes.Disconnect:
                    return "disconnect";
                case SocketIOEventTypes.Error:
                    return "error";
                default:
                    throw new ArgumentException("SocketIO: no event of its own for " + type);
            }
        }

        // Called on SocketIOClient's threads.

        internal void OnWireConnected(string sid)
        {
            lock (_sendLock)
            {
                _wireOpen = true;
                foreach (var pending in _pending)
                {
                    Send(pending.Key, pending.Value);
                }
                _pending.Clear();
            }
            PlayerLoop.Post(() =>
            {
                Manager.Handshake.Sid = sid;
                IsOpen = true;
                Dispatch("connect", new Packet("connect", null));
            });
        }

        internal void OnWireDisconnected(string reason)
        {
            lock (_sendLock)
            {
                _wireOpen = false;
            }
            PlayerLoop.Post(() =>
            {
                IsOpen = false;
                Dispatch("disconnect", new Packet("disconnect", new[] { Quote(reason) }));
            });
        }

        internal void OnWireError(string error)
        {
            PlayerLoop.Post(() => Dispatch("error", new Packet("error", new[] { Quote(error) })));
        }

        internal void OnWireEvent(string eventName, string[] args)
        {
            PlayerLoop.Post(() => Dispatch(eventName, new Packet(eventName, args)));
        }

        private static string Quote(string text)
        {
            return System.Text.Json.JsonSerializer.Serialize(text ?? string.Empty);
        }

        // On the main thread: each handler of the event in the order they were added; one that throws is logged, as BestHTTP
        // does, and the others still run.
        private void Dispatch(string eventName, Packet packet)
        {
            List<SocketIOCallback> list;
            if (!_handlers.TryGetValue(eventName, out list))
            {
                return;
            }
            object[] args;
            try
            {
                args = AutoDecodePayload ? packet.DecodeArgs() : new object[0];
            }
            catch (Exception e)
            {
                Debug.LogException(e);
                args = new object[0];
            }
            foreach (var callback in list.ToArray())
            {
                try
                {
                    callback(this, packet, args);
                }
                catch (Exception e)
                {
                    Debug.LogException(e);
                }
            }
        }
    }
}
