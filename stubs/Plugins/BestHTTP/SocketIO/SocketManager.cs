// Replacement for BestHTTP's Socket.IO manager (BestHTTP.SocketIO.SocketManager), over the NuGet package SocketIOClient 3.0.6:
// only the members the game calls. It starts connecting at the next frame after it is made (BestHTTP's too is driven from its
// update on the main thread), so the handlers added right after making it are in place first; it reconnects when the connection
// drops. Its socket's handlers run on the main thread (UnityEngine.PlayerLoop.Post).
using System;
using SocketIOClient;
using SocketIOClient.Transport;
using UnityEngine;
using SocketIOClientSocket = SocketIOClient.SocketIO;

namespace BestHTTP.SocketIO
{
    public sealed class SocketManager
    {
        private readonly SocketIOClientSocket _client;

        // uri is the Socket.IO endpoint as BestHTTP takes it, e.g. http://host:3000/socket.io/ ; SocketIOClient takes the
        // server (scheme, host and port; a path there would name a namespace) and the endpoint's path as its Path option.
        public SocketManager(Uri uri, SocketOptions options)
        {
            options = options ?? new SocketOptions();
            var path = uri.AbsolutePath.TrimEnd('/');
            var webSocket = options.ConnectWith == Transports.TransportTypes.WebSocket;
            var clientOptions = new SocketIOOptions
            {
                Path = path.Length == 0 ? "/socket.io" : path,
                Transport = webSocket ? TransportProtocol.WebSocket : TransportProtocol.Polling,
                AutoUpgrade = !webSocket,
                Reconnection = true
            };
            _client = new SocketIOClientSocket(new Uri(uri.GetLeftPart(UriPartial.Authority)), clientOptions);

            Uri = uri;
            Handshake = new HandshakeData();
            Socket = new Socket(this, _client);

            _client.OnConnected += (sender, e) => Socket.OnWireConnected(_client.Id);
            _client.OnDisconnected += (sender, reason) => Socket.OnWireDisconnected(reason);
            _client.OnError += (sender, error) => Socket.OnWireError(error);

            PlayerLoop.Post(Open);
        }

        public Uri Uri { get; }

        // The root namespace's socket.
        public Socket Socket { get; }

        public HandshakeData Handshake { get; }

        private void Open()
        {
            _client.ConnectAsync().ContinueWith(task =>
            {
                if (task.IsFaulted)
                {
                    var error = task.Exception.GetBaseException().Message;
                    PlayerLoop.Post(() => Debug.LogWarning("SocketIO: connecting to " + Uri + " failed: " + error));
                }
            });
        }
    }
}
