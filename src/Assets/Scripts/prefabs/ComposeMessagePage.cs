/*
 * Lets the user choose message recipients by searching, then sends one message to all of them. The
 * search text and the recipients already chosen go to a GetSuggestions action, and the results
 * fill a pooled list of RecipientItem rows. Clicking a row calls SelectRecipient, which appends
 * the model to _recipients and redraws the chosen list with its rows in delete mode. Send checks
 * that there are 1 to 20 recipients and non-blank text, converts each model into a Recipient and
 * runs SendMessage. On success it clears the list and the text, then opens the user messages
 * window. The send button's state is recomputed after every change to the recipients or the
 * message text.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using drataVio.models.profiles;
using drataVio.models.messaging;

namespace prefabs {
	public class ComposeMessagePage : TabPage {
		public class RecipientModel {
			/// <summary>
			/// Static and shared by all models; it turns a user profile into a Recipient tagged
			/// "user" and a group profile into one tagged "group", using that profile's ID.
			/// </summary>
			private static readonly ProfileSelector<Recipient> recipientSelector = new ProfileSelector<Recipient>()
				.User(u => new Recipient(u.userID, "user"))
				.Group(g => new Recipient(g.groupID, "group"));

			public RecipientModel(IProfile _profile) {
				profile = _profile;
			}

			public IProfile profile { get; private set; }

			public Recipient ToParticipant() {
				return recipientSelector.Select (profile);
			}
		}

		public InputField searchInput;
		public Button searchButton;
		public Button closeResultsButton;
		public GameObject recipientsList;
		public InputField message;
		public GameObject choiceContainer;
		public RecipientItem participantPrefab;
		public Button submitButton;
		public GameObject submitButtonDisabled;
		private GOPool<RecipientItem> _choicePool;
		private GOPool<RecipientItem> _recipientsPool;

		/// <summary>
		/// Kept in display order; UnselectRecipient removes by reference, so it takes out the exact
		/// model instance its row was built with.
		/// </summary>
		private List<RecipientModel> _recipients = new List<RecipientModel>();

		/// <summary>
		/// GameObject names, not references; the empty string matches a selected object whose name
		/// is blank.
		/// </summary>
		private HashSet<string> elementsThatCloseTheResultList = new HashSet<string> {
			"",
			"messageInput",
			"searchButton",
			"closeResultsButton",
			"send"
		};

		void Awake() {
			searchInput.keyboardType = TouchScreenKeyboardType.Default;
			searchInput.inputType = InputField.InputType.AutoCorrect;
			searchInput.shouldHideMobileInput = false;

			_choicePool = GOPool.Create<RecipientItem>(participantPrefab);
			_recipientsPool = GOPool.Create<RecipientItem>(participantPrefab);
		}

		void OnEnable() {
			searchInput.text = string.Empty;
			UpdateRecipients();
			UpdateSendButton();
			HideSearchResults();
		}

		override public string GetTitle() {
			return Models.i18n.Get("messages.compose.title");
		}

		void Update() {
			// Runs on a mouse press or a single tap, and only when the pointer is over UI; a null
			// selection also closes the results.
			if ((Input.GetMouseButtonDown(0) || (Input.touchCount > 0 && Input.GetTouch(0).tapCount == 1))) {
				if (EventSystem.current.IsPointerOverGameObject()) {
					GameObject curSelected = EventSystem.current.currentSelectedGameObject;
					if (curSelected == null || elementsThatCloseTheResultList.Contains(curSelected.name)) {
						HideSearchResults();
					}
				}
			}
		}

		public void Send() {
			if(_recipients.Count == 0) {
				Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("message.compose.noRecipient"));
				return;
			}

			// Same limit of 20 that SelectRecipient enforces with its >= check.
			if (_recipients.Count > 20) {
				Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("message.compose.tooManyRecipients"));
				return;
			}

			// UpdateSendButton tests the untrimmed text, so a message of only spaces enables the
			// button and is rejected here instead.
			string msg = message.text.Trim();
			if (string.IsNullOrEmpty(msg)) {
				Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("message.compose.noMessage"));
				return;
			}

			IEnumerable<Recipient> participants = _recipients.Select(e => e.ToParticipant());
			new SendMessage(participants, msg, "user")
			.SetButton(submitButton)
			.Run((DefaultResult a) => {
				// The rows are not redrawn here; OnEnable rebuilds them from the emptied list the
				// next time the page is enabled.
				_recipients.Clear();
				message.text = string.Empty;
				scene.ui.UiController.content.ShowWindow("messages.user");
			});
		}

		private void CreateRecipientsChoice(List<IProfile> suggestions) {
			_choicePool.Mark();

			foreach (IProfile suggestion in suggestions) {
				// Init puts each row in SELECT mode, so clicking a suggestion calls
				// SelectRecipient.
				_choicePool.AddTo(choiceContainer)
					.Init(new RecipientModel(suggestion), this);
			}

			_choicePool.Trim();
		}

		public void StartGetSuggestions() {
			string query = searchInput.text.Trim();
			if (string.IsNullOrEmpty(query)) {
				return;
			}
			
			IEnumerable<Recipient> recipients = _recipients.Select(e => e.ToParticipant());
			new GetSuggestions(query, recipients)
			.SetButton(searchButton)
			.Run((GetSuggestions.Result result) => {
				// An empty result leaves the results panel as it was.
				if(result.suggestions.Count == 0) {
					return;
				}
				CreateRecipientsChoice(result.suggestions);
				ShowSearchResults();
			});
		}

		public bool SelectRecipient(RecipientModel recipient) {
			// Refuses at 20, so the list never holds more than 20 entries.
			if(_recipients.Count >= 20) {
				Dialog.Show(Models.i18n.Get("error"), Models.i18n.Get("message.compose.tooManyRecipients"));
				return false;
			}

			_recipients.Add(recipient);
			UpdateRecipients();
			UpdateSendButton();
			HideSearchResults();
			return true;
		}

		private void UpdateRecipients() {
			_recipientsPool.Mark();
			foreach (RecipientModel r in _recipients) {
				RecipientItem item = _recipientsPool.AddTo(recipientsList);
				item.Init(r, this);
				// Must follow Init, because Init resets the row to SELECT mode; in DELETE mode a
				// click calls UnselectRecipient.
				item.SetMode(RecipientItem.Mode.DELETE);
			}
			_recipientsPool.Trim();
		}

		public void UnselectRecipient(RecipientModel recipient) {
			_recipients.Remove(recipient);
			UpdateRecipients();
			UpdateSendButton();
		}

		public void OnMessageValueChanged() {
			UpdateSendButton();
		}

		private void UpdateSendButton() {
			bool sendEnabled = _recipients.Count > 0 && !string.IsNullOrEmpty(message.text);
			submitButton.interactable = sendEnabled;
			submitButtonDisabled.SetActive (!sendEnabled);
		}

		public void ShowSearchResults() {
			choiceContainer.SetActive(true);
			// The search and close buttons swap places while the results are visible.
			searchButton.SetActive(false);
			closeResultsButton.SetActive(true);
		}

		public void HideSearchResults() {
			choiceContainer.SetActive(false);
			searchButton.SetActive(true);
			closeResultsButton.SetActive(false);
		}
	}
}
