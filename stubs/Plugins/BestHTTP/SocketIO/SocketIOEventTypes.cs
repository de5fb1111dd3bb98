// Replacement for BestHTTP's Socket.IO packet types and handler delegate (BestHTTP.SocketIO.SocketIOEventTypes,
// BestHTTP.SocketIO.Events.SocketIOCallback), over the NuGet package SocketIOClient 3.0.6.
namespace BestHTTP.SocketIO
{
    // The Socket.IO packet types, as BestHTTP names them; Socket.On(type, ...) listens to the event of that name.
    public enum SocketIOEventTypes
    {
        Unknown = -1,
        Connect = 0,
        Disconnect = 1,
        Event = 2,
        Ack = 3,
        Error = 4,
        BinaryEvent = 5,
        BinaryAck = 6
    }
}

namespace BestHTTP.SocketIO.Events
{
    // Called on the main thread for an event: args are the decoded arguments when Socket.AutoDecodePayload is on, else empty.
    public delegate void SocketIOCallback(Socket socket, Packet packet, params object[] args);
}
