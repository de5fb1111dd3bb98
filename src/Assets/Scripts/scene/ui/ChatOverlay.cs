/*
 * Holds the chat window's state in the selected channel, which is global, group or null when
 * neither can be used. Refresh recomputes which channels are available, moves to a usable channel
 * if the current one is not, and redraws the buttons, title and message text. While the overlay is
 * enabled, chat broadcasts, changes to the global chat setting and group changes each trigger
 * Refresh. Sending trims the input, checks the chat ban, and runs SendChatMessage, clearing the
 * input in its callback.
 */
namespace scene.ui {
	using System.Linq;
	using UnityEngine;
	using UnityEngine.UI;
	using drataVio.core.actions;
	using drataVio.models;
	using drataVio.models.chat;
	using drataVio.models.types;
	
	public class ChatOverlay : MonoBehaviour {
		
		private const string GLOBAL = "global";
		private const string GROUP = "group";
		
		public GameObject chatWindow;
		public Text channelTitle;
		public Text messages;
		public InputField input;
		public Button sendButton;
		public Button globalButton;
		public Button groupButton;
		
		/// <summary>
		/// Starts at global; Refresh replaces it whenever it stops being available.
		/// </summary>
		private string _channel = GLOBAL;
		
		void Awake() {
			// the overlay starts closed: only its toggle shows
			chatWindow.SetActive(false);
		}
		
		/// <summary>
		/// The subscriptions are paired with OnDisable so a hidden overlay gets no events, and the
		/// Refresh on enabling catches up with changes made meanwhile.
		/// </summary>
		void OnEnable() {
			Chat.OnBroadcast += OnChatMessage;
			Settings.CHAT_GLOBAL.Changed += OnChatGlobalChanged;
			ChangeEventSource<Group>.Changed += OnGroupChanged;
			Refresh();
		}
		
		void OnDisable() {
			Chat.OnBroadcast -= OnChatMessage;
			Settings.CHAT_GLOBAL.Changed -= OnChatGlobalChanged;
			ChangeEventSource<Group>.Changed -= OnGroupChanged;
		}
		
		public bool IsOpen() {
			return chatWindow.activeSelf;
		}
		
		public void ToggleChat() {
			chatWindow.SetActive(!chatWindow.activeSelf);
			Refresh();
		}
		
		public void ShowGlobal() {
			SelectChannel(GLOBAL);
		}
		
		public void ShowGroup() {
			SelectChannel(GROUP);
		}
		
		public void OnSendClicked() {
			string text = input.text.Trim();
			
			// A null channel means no channel is available, so nothing can be sent;
			// whitespace-only input is dropped too.
			if (_channel == null || text.Length == 0) {
				return;
			}
			
			if (Models.user.bannedFromChat) {
				Dialog.Show(Models.i18n.Get("chat.banned.title"), Models.i18n.Get("chat.banned.text"));
				return;
			}
			
			new SendChatMessage(_channel, text)
				.SetButton(sendButton)
				.Run(delegate {
					input.text = string.Empty;
				});
		}
		
		// a message shown, by its line (from 0): only messages of the global channel can be reported
		public void ReportMessage(int line) {
			// The line index matches the global list because Refresh writes that list one message
			// per line in the same order; an index past the end gives null through
			// ElementAtOrDefault.
			Message msg = _channel == GLOBAL ? Chat.GetChannelMessages(GLOBAL).ElementAtOrDefault(line) : null;
			if (msg == null) {
				return;
			}
			
			Dialog.Show(
				Models.i18n.Get("chat.report.title"),
				Models.i18n.Get("chat.report.text"),
				Models.i18n.Get("yes"),
				dlg => {
					new ReportGlobalChatMessage(msg.messageID).Run();
					dlg.SlideOut();
				},
				Models.i18n.Get("no"),
				dlg => dlg.SlideOut()
			);
		}
		
		private bool IsChannelAvailable(string channel) {
			if (channel == GLOBAL) {
				return Settings.CHAT_GLOBAL.IsEnabled();
			}
			
			// Any name other than global is treated as the group channel, which needs the user,
			// the group model and membership.
			return Models.user != null && Models.group != null && Models.user.hasGroup;
		}
		
		private void SelectChannel(string channel) {
			if (!IsChannelAvailable(channel)) {
				return;
			}
			
			_channel = channel;
			Refresh();
		}
		
		private void Refresh() {
			bool globalAvailable = IsChannelAvailable(GLOBAL);
			bool groupAvailable = IsChannelAvailable(GROUP);
			
			if (_channel == null || !IsChannelAvailable(_channel)) {
				// Global is preferred: with global chat disabled and the user in a group the
				// channel becomes group, and with neither it becomes null.
				_channel = globalAvailable ? GLOBAL : (groupAvailable ? GROUP : null);
			}
			
			globalButton.gameObject.SetActive(globalAvailable);
			groupButton.gameObject.SetActive(groupAvailable);
			// The send button is dimmed exactly when no channel is left.
			sendButton.interactable = _channel != null;
			
			if (_channel == null) {
				channelTitle.text = string.Empty;
				messages.text = Models.i18n.Get("chat.noChannel");
				return;
			}
			
			channelTitle.text = Models.i18n.Get("chat.channel." + _channel);
			// Every message of the channel is redrawn on each refresh, one per line.
			messages.text = string.Join("\n", Chat.GetChannelMessages(_channel).Select(m => FormatMessage(m)).ToArray());
		}
		
		private string FormatMessage(Message msg) {
			// A message without a writer shows an empty bold name before the colon.
			string writer = msg.writer != null ? msg.writer.name : string.Empty;
			return writer.Bold() + ": " + msg.message;
		}
		
		private void OnChatMessage(Message msg) {
			// Only messages of the channel on screen cause a redraw; the other channel's messages
			// show when it is selected, since Refresh reads the whole list then.
			if (msg.chatType == _channel) {
				Refresh();
			}
		}
		
		private void OnChatGlobalChanged(bool isEnabled) {
			Refresh();
		}
		
		private void OnGroupChanged(object sender, ChangedArgs<Group> e) {
			Refresh();
		}
	}
}
