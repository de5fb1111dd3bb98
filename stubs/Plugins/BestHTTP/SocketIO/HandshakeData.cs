// Replacement for BestHTTP's Socket.IO handshake data (BestHTTP.SocketIO.HandshakeData), over the NuGet package SocketIOClient
// 3.0.6: only Sid, the session id of the connection (SocketIOClient's socket id), set when the socket has connected.
namespace BestHTTP.SocketIO
{
    public sealed class HandshakeData
    {
        public string Sid { get; internal set; }
    }
}
