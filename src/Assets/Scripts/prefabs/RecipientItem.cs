/*
 * Shows one recipient row: the name and a user or group icon. The same row serves as a search
 * suggestion and as a chosen recipient. Init stores the model and the parent page, resets the row
 * to SELECT mode and renders the profile by its kind. SetMode swaps the visible buttons, the
 * colours and the row's click handler. That handler calls back into the parent's SelectRecipient
 * or UnselectRecipient.
 */
using drataVio.core;
using UnityEngine;
using UnityEngine.UI;
using drataVio;
using drataVio.core.actions;
using drataVio.models;
using prefabs;
using drataVio.models.profiles;

namespace prefabs {
	public class RecipientItem:MonoBehaviour {
		public enum Mode {
			SELECT,
			DELETE
		}
		private class ColorMap {
			public Color bg;
			public Color icon;
			public Color font;
			public ColorMap(Color _bg, Color _icon, Color _font) {
				bg = _bg;
				icon = _icon;
				font = _font;
			}
		}
		public Image recipientType;
		public Text recipientName;
		public Sprite groupIcon;
		public Sprite userIcon;
		public Button deleteButton;
		public Button selectButton;
		private ComposeMessagePage _parent;
		private ComposeMessagePage.RecipientModel _model;

		/// <summary>
		/// Select rows use a light grey background with dark, half-transparent icons.
		/// </summary>
		private static readonly ColorMap selectColors = new ColorMap(
			new Color(0.92f, 0.92f, 0.92f),
			new Color(0.16f, 0.155f, 0.15f, 0.5f),
			new Color(0.16f, 0.155f, 0.15f)
		);

		/// <summary>
		/// Delete rows use a translucent grey background with white icons and light text.
		/// </summary>
		private static readonly ColorMap deleteColors = new ColorMap(
			new Color(0.49f, 0.49f, 0.49f, 0.5f),
			new Color(1.0f, 1.0f, 1.0f),
			new Color(0.92f, 0.92f, 0.92f)
		);

		public void Init(ComposeMessagePage.RecipientModel model, ComposeMessagePage parent) {
			_model = model;
			_parent = parent;
			SetMode(Mode.SELECT);
			new ProfileRenderer()
				.User(RenderUserProfile)
				.Group(RenderGroupProfile)
				.Render(_model.profile);
		}

		private void RenderUserProfile(IUserProfile profile) {
			recipientName.text = profile.name;
			recipientType.sprite = userIcon;
		}

		private void RenderGroupProfile(IGroupProfile profile) {
			recipientName.text = GroupHelpers.GroupText(profile);
			recipientType.sprite = groupIcon;
		}

		public void SetMode(Mode mode) {
			deleteButton.SetActive(mode == Mode.DELETE);
			selectButton.SetActive(mode == Mode.SELECT);
			SetColors(mode == Mode.SELECT ? selectColors : deleteColors);
			
			Button btn = GetComponent<Button>();
			// Every Init is followed by a SetMode, and delete rows get a second call; without this
			// clear, a row would collect both Select and Delete listeners.
			btn.onClick.RemoveAllListeners();
			if(mode == Mode.SELECT) {
				btn.onClick.AddListener(Select);
			} else {
				btn.onClick.AddListener(Delete);
			}
		}

		private void SetColors(ColorMap colors) {
			// The Image on the row itself, the same object that carries the clicked Button.
			GetComponent<Image>().color = colors.bg;
			recipientType.color = colors.icon;
			recipientName.color = colors.font;
		}

		public void Delete() {
			_parent.UnselectRecipient(_model);
		}

		public void Select() {
			_parent.SelectRecipient(_model);
		}
	}
}
