/*
 * Plain data for mail: a post in a thread, a recipient given by ID and type string, and a thread
 * summary with its participants.
 */
using System;
using drataVio.models.profiles;

namespace drataVio.models.messaging
{
    public sealed class Post
    {
        public int messageID;
        public DateTime dt;
        public string message;
        public IProfile writer;
        public IProfile userWriter;
    }

    public class Recipient {
        public int id;
        public string type;

        public Recipient(int id, string type) {
            this.id = id;
            this.type = type;
        }
    }

    public sealed class Thread
    {
        public int threadID;
        public DateTime dt;
        public string message;
        public string status;
        public IProfile writer;
        public IProfile[] participants;
    }
}
