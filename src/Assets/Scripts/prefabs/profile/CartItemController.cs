/*
 * Shows one changed slot in the cart with its icon and price, and lets the user take that item off
 * again through the page controller.
 */
using drataVio.core;
using drataVio.models;
using static drataVio.models.Constants;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs.profile
{	
	public class CartItemController : MonoBehaviour
	{
		public Image icon;
		public Text coinValue;
		public Image coinIcon;

		private AvatarPageController _pageController;
		
		private AvatarItem _item;

		public void Init(AvatarPageController pageController)
		{
			_pageController = pageController;
			_item = null;
		}

		/// <summary>
		/// Returns whether anything changed. Null hides the entry, the same item id as before does
		/// nothing, and a new item rebinds the icon and price and shows the entry.
		/// </summary>
		public bool SetItem(AvatarItem item)
		{
			if (item == null)
			{
				if (_item == null)
					return false;
				_item = null;
				gameObject.SetActive(false);
				return true;
			}
			
			if (_item != null && _item.id == item.id)
				return false;
			
			_item = item;
			
			// A handler is added for each new item, and each one captures its own item. After
			// loading, handlers run at once, so the latest item's icon is the one shown.
			_pageController.iconHolder.LoadResourceEvent += delegate(AvatarIconHolder resources)
			{
				Sprite s;
				if (resources.avatarIconsNamed.TryGetValue(item.id, out s))
					icon.sprite = s;
			};

			var userPrice = item.GetUserPrice();
			// Free items hide both the coin icon and the value.
			if (userPrice > 0)
			{
				coinIcon.SetActive(true);
				coinValue.SetActive(true);
				coinValue.text = userPrice.ToString("N0");
			}
			else
			{
				coinIcon.SetActive(false);
				coinValue.SetActive(false);
			}
			gameObject.SetActive(true);
			
			return true;
		}
		
		public void OnRemove()
		{
			_pageController.DeactivateItem(_item);
		}
	}
}
