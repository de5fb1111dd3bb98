/*
 * Draws one catalogue item in the avatar builder's grid, sets its icon once the icon holder has
 * loaded, and forwards clicks to the page controller, which toggles the item in the outfit.
 */
using drataVio.core;
using drataVio.models;
using static drataVio.models.Constants;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs.profile
{	
	public class AvatarItemController : MonoBehaviour 
	{
		public Color32 boughtColor;
		public Color32 defaultColor;

		public Image icon;
		public Image border;
		public Image activeIcon;

		private AvatarPageController _pageController;
		private AvatarItem _item;

		private bool _bought;
		private bool _active;
		
		public void Init(AvatarPageController pageController, AvatarItem item)
		{
			_pageController = pageController;
			_item = item;

			// The handler runs now if icons are already loaded, otherwise after the holder's
			// Awake. An item id with no sprite leaves the icon unchanged.
			_pageController.iconHolder.LoadResourceEvent += delegate(AvatarIconHolder resources)
			{
				Sprite s;
				if (resources.avatarIconsNamed.TryGetValue(item.id, out s))
					icon.sprite = s;
			};
		}

		public void Hide()
		{
			if (gameObject.activeSelf)
				gameObject.SetActive(false);
		}
		/// <summary>
		/// Border color and the active marker are changed only when a flag differs from its cached
		/// value. Both flags start false, so a first Show(false, false) leaves both as they were.
		/// </summary>
		public void Show(bool bought, bool active)
		{
			if (bought != _bought)
			{
				_bought = bought;
				border.color = _bought ? boughtColor : defaultColor;
			}
			if (active != _active)
			{
				_active = active;
				activeIcon.SetActive(_active);
			}
			if (!gameObject.activeSelf)
				gameObject.SetActive(true);

		}

		public AvatarItem item
		{
			get { return _item; }
		}
		
		public void OnClick()
		{
			_pageController.SelectItem(_item);
		}
	}
}
