using drataVio.core;
using drataVio.models;
using static drataVio.models.Constants;
using scene;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs.profile
{
	/// <summary>
	/// The large avatar of the avatar page: one image per slot, layered as ProfileImage layers them,
	/// showing the items chosen so far (which need not be bought yet).
	/// </summary>
	public class PreviewImageController : MonoBehaviour
	{
		public class AvatarResourcesNotCompleteException : Exception
		{
			public AvatarResourcesNotCompleteException(string message) : base(message)
			{
			}
		}

		/// <summary>
		/// Slots that must hold an item, or SetData throws.
		/// </summary>
		private static readonly string[] REQUIRED_SLOTS = { "avatar", "shirt", "pants" };

		public Image avatar;
		public Image shirt;
		public Image pants;
		public Image logo;
		public Image shades;
		public Image beard;
		public Image hair;
		public Image vest;

		private Dictionary<string, Image> _layers;

		private void Init()
		{
			if (_layers != null)
				return;

			_layers = new Dictionary<string, Image>()
			{
				{ "avatar", avatar },
				{ "shirt", shirt },
				{ "pants", pants },
				{ "logo", logo },
				{ "shades", shades },
				{ "beard", beard },
				{ "hair", hair },
				{ "vest", vest }
			};
		}

		/// <summary>
		/// Shows items (slot -> item). Throws AvatarResourcesNotCompleteException when a required slot is empty
		/// or the art of a chosen item is missing.
		/// </summary>
		public void SetData(Dictionary<string, AvatarItem> items)
		{
			Init();

			foreach (var slot in REQUIRED_SLOTS)
			{
				if (!items.ContainsKey(slot))
					throw new AvatarResourcesNotCompleteException("no item in slot " + slot);
			}

			// A copy, so the handler shows this call's choice even if it runs later and the
			// caller's dictionary has changed.
			var chosen = new Dictionary<string, AvatarItem>(items);
			SetLayout(chosen["avatar"].sex);

			var missing = new List<string>();
			var applied = false;

			// applied is true only when the handler ran before the subscription returned. Only
			// then can missing art throw here.
			ResourceHolder.LoadResourceEvent += (resources) =>
			{
				foreach (var layer in _layers)
				{
					AvatarItem item;
					Sprite sprite = null;
					// Slots without a chosen item take no sprite and are hidden. Missing art is
					// recorded as the id and the item.
					if (chosen.TryGetValue(layer.Key, out item) && !resources.avatarItemsNamed.TryGetValue(item.id, out sprite))
						missing.Add(item.id + " (" + item + ")");

					layer.Value.sprite = sprite;
					layer.Value.SetActive(sprite != null);
				}
				applied = true;
			};

			if (applied && missing.Count > 0)
				throw new AvatarResourcesNotCompleteException("no art for avatar items " + string.Join(", ", missing.ToArray()));
		}

		/** The item images sit on the body of the avatar as in ProfileImage. */
		private void SetLayout(string sex)
		{
			// "male" has its own positions; any other value uses the second set. The beard sits at
			// the same place in both.
			if (sex == "male")
			{
				shirt.rectTransform.anchoredPosition = new Vector2(25, -148);
				pants.rectTransform.anchoredPosition = new Vector2(0, -418);
				logo.rectTransform.anchoredPosition = new Vector2(78, -187);
				shades.rectTransform.anchoredPosition = new Vector2(116, -66);
				hair.rectTransform.anchoredPosition = new Vector2(103, 0);
				beard.rectTransform.anchoredPosition = new Vector2(115, -78);
				vest.rectTransform.anchoredPosition = new Vector2(52, -129);
			}
			else
			{
				shirt.rectTransform.anchoredPosition = new Vector2(89, -162);
				pants.rectTransform.anchoredPosition = new Vector2(0, -374);
				logo.rectTransform.anchoredPosition = new Vector2(92, -202);
				shades.rectTransform.anchoredPosition = new Vector2(125, -64);
				hair.rectTransform.anchoredPosition = new Vector2(89, 0);
				beard.rectTransform.anchoredPosition = new Vector2(115, -78);
				vest.rectTransform.anchoredPosition = new Vector2(75, -121);
			}
		}
	}
}
