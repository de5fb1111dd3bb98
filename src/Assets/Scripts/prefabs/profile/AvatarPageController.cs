/*
 * Runs the avatar builder page. It keeps the outfit being edited in _actives, keyed by slot with
 * the base avatar under "avatar", and compares it with the user's saved outfit to drive the cart,
 * item grid, preview, and buy/save and reset buttons. RefreshUser loads the saved outfit and
 * derives an owned counterpart outfit for the other sex, then Refresh redraws every view from
 * _actives. Clicks from the grid and cart go through SelectItem. Avatar swaps come back from
 * AvatarChangeController through ChangeAvatar. OnBuyAndSaveClicked sends the worn item ids and
 * asks for confirmation first when anything costs coins.
 */
using drataVio;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using static drataVio.models.Constants;
using drataVio.models.profiles;
using drataVio.tutorial;
using scene.ui;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs.profile
{
	public class AvatarPageController : MonoBehaviour, IProfilePage
	{
		public PreviewImageController previewImage;
		public GameObject buttonBackToProfile;
		public GameObject buttonBackToBuild;
		public Text userCoins;
		public GameObject avatarChangeContainer;
		public GameObject avatarBuildContainer;
		public AvatarChangeController avatarChange;
		public AvatarIconHolder iconHolder;
		public ItemBoxController itemBox;
		public CartItemListController cartItemList;
		
		public GameObject itemDetailBox;
		public GameObject priceBox;
		public Text itemTitle;
		public Text itemPrice;
		
		public UpgradeButton2 buyAndSaveButton;
		public Button resetButton;

		/// <summary>
		/// Toggling off the worn item in one of these slots restores the saved item instead of
		/// leaving the slot empty.
		/// </summary>
		private static readonly HashSet<string> NOT_REMOVEABLE_SLOTS = new HashSet<string>() { "avatar", "shirt", "pants" };
		/// <summary>
		/// Slots compared by EqualItems. The avatar slot is left out here and checked on its own in
		/// RefreshButtons.
		/// </summary>
		private static readonly string[] slots = { "hair", "shades", "beard", "shirt", "logo", "vest", "pants" };

		private Dictionary<string, AvatarItem> _actives = new Dictionary<string, AvatarItem>();
		/// <summary>
		/// Saved outfit for the sex of the current avatar, chosen in Refresh and read by SelectItem
		/// and ResetItems.
		/// </summary>
		private Dictionary<string, AvatarItem> _originals;

		private AvatarItem _originalAvatar;

		private Dictionary<string, AvatarItem> _maleOriginals;
		private Dictionary<string, AvatarItem> _femaleOriginals;

		public ProfilePagesController _parent;
		
		private void OnEnable()
		{
			itemBox.Init();
		}
		
		public void RefreshUser()
		{
			UiController.overlay.feedback.AddTutorialStep(Tutorial.AvatarStep()).Show();
			
			userCoins.text = Models.user.coin.ToString("N0");
			// Only ids flagged true in the user's item map count as worn. ToDictionary keys them
			// by slot, so the saved outfit has one item per slot and must contain an avatar for
			// the lines below.
			var userItems = Models.user.avatarItems
				.Where(e => e.Value)
				.Select(e => e.Key)
				.Select(id => Models.con.avatarItems[id])
				.ToDictionary(e => e.slot);

			// Other-sex counterparts are drawn only from items the user owns, so switching sex
			// starts from an owned outfit.
			Dictionary<string, AvatarItem> candidates = new Dictionary<string, AvatarItem>();
			foreach (var item in userItems.Values)
			{
				var candidate = FindUserCandidate(item);
				if (candidate == null)
					continue;
				candidates.Add(candidate.slot,  candidate);
			}

			_originalAvatar = userItems["avatar"];
			if (userItems["avatar"].sex == "male")
			{
				_maleOriginals = userItems;
				_femaleOriginals = candidates;
			}
			else
			{
				_maleOriginals = candidates;
				_femaleOriginals = userItems;
			}

			// Only the first call seeds _actives, so edits in progress survive later refreshes of
			// user data.
			if (_actives.Count == 0)
				_actives = new Dictionary<string, AvatarItem>(userItems);
			Refresh();
		}

		private void Refresh(AvatarItem itemToShow = null)
		{
			if (_actives["avatar"].sex == "male")
				_originals = _maleOriginals;
			else
				_originals = _femaleOriginals;
			
			// Except compares slot/item pairs, so the cart lists only slots whose item differs
			// from the saved outfit for this sex, including newly filled slots.
			cartItemList.Refresh(_actives.Except(_originals).ToDictionary(e => e.Key, e => e.Value));
			
			itemBox.Refresh(_actives);

			ShowItemDetails(itemToShow);
			RefreshButtons();
			
			// If the preview cannot be drawn with the loaded resources, the user sees a dialog and
			// the profile is displayed instead.
			try
			{
				previewImage.SetData(_actives);
			}
			catch (PreviewImageController.AvatarResourcesNotCompleteException)
			{
				Dialog.Show(
					Models.i18n.Get("avatarResourcesNotCompleteTitle"),
					Models.i18n.Get("avatarResourcesNotCompleteMessage"));
				UserHelpers.DisplayProfile(Models.user);
			}
		}

		/// <summary>
		/// Uses the same matching as AvatarChangeController.FindAnyCandidate: same slot, other sex,
		/// equal slotID first, otherwise the first other match. Unlike that method, it searches
		/// only ids in the user's item map.
		/// </summary>
		private AvatarItem FindUserCandidate(AvatarItem item)
		{
			var missingCandidates = new List<AvatarItem>();
			
			foreach (var id in Models.user.avatarItems.Keys)
			{
				var cItem = Models.con.avatarItems[id];
				if (cItem.sex == item.sex ||
					cItem.slot != item.slot)
					continue;

				if (cItem.slotID == item.slotID)
					return cItem;

				missingCandidates.Add(cItem);
			}

			return missingCandidates.FirstOrDefault();
		}
		
		/// <summary>
		/// Clicking the item already worn in its slot takes it off, and that redraw hides the
		/// details box. Clicking any other item puts it on and shows its name and price.
		/// </summary>
		public void SelectItem(AvatarItem item)
		{
			AvatarItem selected;
			if (_actives.TryGetValue(item.slot, out selected) &&
				selected.id == item.id)
			{
				if (NOT_REMOVEABLE_SLOTS.Contains(item.slot))
					_actives[item.slot] = _originals[item.slot];
				else
					_actives.Remove(item.slot);
				Refresh();
			}
			else
			{
				_actives[item.slot] = item;
				Refresh(item);
			}
		}

		public void DeactivateItem(AvatarItem item)
		{
			SelectItem(item);
		}
		private static bool EqualItems(Dictionary<string, AvatarItem> items1, Dictionary<string, AvatarItem> items2)
		{
			foreach (var slot in slots)
			{
				AvatarItem i1, i2;
				items1.TryGetValue(slot, out i1);
				items2.TryGetValue(slot, out i2);
				// A missing slot counts as id 0, so two outfits that both lack a slot compare
				// equal.
				var id1 = i1 == null ? 0 : i1.id;
				var id2 = i2 == null ? 0 : i2.id;
				if (id1 != id2)
					return false;
			}
			return true;
		}

		private void RefreshButtons()
		{
			// Buy/save appears for any change, but reset appears only for item changes, because
			// ResetItems keeps the chosen avatar.
			var avatarChanged = _actives["avatar"].id != _originalAvatar.id;
			var itemsChanged = !EqualItems(_actives, _originals);

			buyAndSaveButton.SetActive(avatarChanged || itemsChanged);
			resetButton.SetActive(itemsChanged);

			if (!avatarChanged && !itemsChanged)
				return;
			
			// The total adds GetUserPrice over every worn item, the avatar included.
			var cartCoins = GetCartCoins();
			if (cartCoins > 0)
			{
				buyAndSaveButton.SetStyle(UpgradeButton2.Style.COINS);
				buyAndSaveButton.SetLabel(Models.i18n.Get("avatar.buyAndSave2", "price", cartCoins.ToString("N0")));
			}
			else
			{
				buyAndSaveButton.SetStyle(UpgradeButton2.Style.DEFAULT);
				buyAndSaveButton.SetLabel(Models.i18n.Get("save"));
			}
		}

		private void ShowItemDetails(AvatarItem item)
		{
			if (item == null)
			{
				itemDetailBox.SetActive(false);
				return;
			}
			
			itemDetailBox.SetActive(true);
			itemTitle.text = item.name;

			var userPrice = item.GetUserPrice();
			if (userPrice > 0)
			{
				priceBox.SetActive(true);
				itemPrice.text = userPrice.ToString("N0");
			}
			else
			{
				priceBox.SetActive(false);
			}
		}

		public void ResetItems()
		{
			var avatar = _actives["avatar"];
			_actives = new Dictionary<string, AvatarItem>(_originals);
			_actives["avatar"] = avatar;
			Refresh();
		}
		
		public void OnBuyAndSaveClicked()
		{
			// Sends the ids of every worn item, not only the changed ones.
			var actives = _actives.Select(e => e.Value.id).ToList();
			var cartCoins = GetCartCoins();
			if (cartCoins == 0)
			{
				// With nothing to pay, the items are set at once. On completion, the user's entry
				// in the group's member list gets the user's current image.
				new SetAvatarItems(actives, cartCoins).Run((_) =>
				{
					if (Models.user.hasGroup)
						Models.group.members[Models.user.userID].image = Models.user.image;
				});
			}
			else
			{
				// A nonzero total goes through a purchase confirmation dialog that carries the
				// same action.
				Dialog.ConfirmBuy(cartCoins, new SetAvatarItems(actives, cartCoins));
			}
		}

		private int GetCartCoins()
		{
			return _actives.Values.Sum(v => v.GetUserPrice());
		}

		public void ShowAvatarChange()
		{
			avatarBuildContainer.SetActive(false);
			buttonBackToProfile.SetActive(false);
			
			avatarChangeContainer.SetActive(true);
			buttonBackToBuild.SetActive(true);
			
			// Passes the live _actives; SetData keeps its own new maps rather than this one.
			avatarChange.SetData(_actives);
		}
		
		public void ShowAvatarBuild()
		{
			avatarChangeContainer.SetActive(false);
			buttonBackToBuild.SetActive(false);
			
			avatarBuildContainer.SetActive(true);
			buttonBackToProfile.SetActive(true);
		}
		
		/// <summary>
		/// newActives arrives from AvatarChangeController with the new avatar and the clothing for
		/// its sex. Replacing _actives also switches _originals inside Refresh.
		/// </summary>
		public void ChangeAvatar(Dictionary<string, AvatarItem> newActives)
		{
			ShowAvatarBuild();
			
			_actives = newActives;
			Refresh();
		}
		
		public void RefreshGroup()
		{
		}
		
		public void BackToProfile()
		{
			_parent.ShowProfile(null);
		}
	}
}
