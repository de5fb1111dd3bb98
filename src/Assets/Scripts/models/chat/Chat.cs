/*
 * Keeps the most recent chat messages per channel, global and group, in a single instance created
 * by Init. Incoming server chat events are stored under their chat type and then passed on to
 * OnBroadcast subscribers. The static readers go through GetChannel, which throws before Init or
 * for an unknown channel. GetMaxMessageID instead returns 0 before Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using System.Collections;
using drataVio.core;
using drataVio.core.serverEvent;

namespace drataVio.models.chat
{
	internal sealed class Chat
	{
		private static Chat _instance;

		private Dictionary<string, ChatHistory> channels = new Dictionary<string, ChatHistory>
		{
			{"global", new ChatHistory()},
			{"group", new ChatHistory()}
		};

		public delegate void OnChatMessageBroadcast(models.chat.Message msg);

		public static event OnChatMessageBroadcast OnBroadcast;

		public static void Init()
		{
			if (_instance != null)
			{
				throw new InvalidOperationException("chat instance already exists");
			}
			_instance = new Chat();
		}

		private Chat()
		{
			ChatMessageEvent.On += OnChatMessage;
		}

		private void OnChatMessage(ChatMessageEvent e)
		{
			AddMessage(e.message.chatType, e.message);
			Broadcast(e.message);
		}

		private void Broadcast(Message msg)
		{
			if (OnBroadcast != null)
			{
				OnBroadcast(msg);
			}
		}

		private void AddMessage(String type, Message msg)
		{
			GetChannel(type).AddMessage(msg);
		}

		public static IEnumerable<Message> GetChannelMessages(string type, int msgNum = -1)
		{
			// -1 returns the stored queue itself; any other count goes through GetLastMessages and
			// comes back as a new list.
			if (msgNum == -1)
			{
				return GetChannel(type).GetAllMessages();
			}
			return GetChannel(type).GetLastMessages(msgNum);
		}

		public static int GetMaxMessageID(String type)
		{
			if (_instance == null)
			{
				return 0;
			}
			return GetChannel(type).GetMaxMessageID();
		}

		private static ChatHistory GetChannel(String type)
		{
			if (_instance == null)
			{
				throw new InvalidOperationException("instance is null");
			}
			ChatHistory c;
			if (!_instance.channels.TryGetValue(type, out c))
			{
				throw new ArgumentException("chat channel " + type + " doesn't exist");
			}
			return c;
		}
	}

	internal class ChatHistory
	{
		public const int MAX_ENTRIES = 50;

		private Queue<Message> messages = new Queue<Message>(MAX_ENTRIES);

		public void AddMessage(Message msg)
		{
			messages.Enqueue(msg);

			// Trims from the oldest end so at most MAX_ENTRIES stay: the 51st message drops the
			// first.
			if (messages.Count > MAX_ENTRIES)
			{
				messages.Dequeue();
			}
		}

		public IEnumerable<Message> GetAllMessages()
		{
			return messages;
		}

		public IEnumerable<Message> GetLastMessages(int num)
		{
			return messages.TakeLast(num).ToList();
		}

		public int GetMaxMessageID()
		{
			// DefaultIfEmpty makes an empty channel report 0 instead of Max throwing.
			return messages.Select(m => m.messageID).DefaultIfEmpty().Max();
		}
	}
}
