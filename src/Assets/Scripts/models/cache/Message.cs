/*
 * Holds one chat message: its chat type, ID, timestamp, text and the writing profile.
 */
using System;
using drataVio.models.profiles;

namespace drataVio.models.chat
{
    public sealed class Message
    {
        public string chatType;
        public int messageID;
        public DateTime dt;
        public string message;
        public IProfile writer;
    }
}
