// Replacement for BestHTTP's Socket.IO options (BestHTTP.SocketIO.SocketOptions, Transports.TransportTypes), over the NuGet
// package SocketIOClient 3.0.6: only the members the game calls. SocketManager maps them onto SocketIOClient's options.
namespace BestHTTP.SocketIO
{
    public sealed class SocketOptions
    {
        // The transport to open the connection with; WebSocket connects with a WebSocket straight away.
        public Transports.TransportTypes ConnectWith { get; set; } = Transports.TransportTypes.Polling;
    }
}

namespace BestHTTP.SocketIO.Transports
{
    public enum TransportTypes
    {
        Polling,
        WebSocket
    }
}
