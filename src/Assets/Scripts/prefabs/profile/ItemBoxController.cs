/*
 * Builds the avatar builder's grid of clothing items each time the page is enabled. Init destroys
 * the previous entries and creates one for each non-avatar item that is buyable or owned, ordered
 * by sex, slot rank and slotID. Refresh then shows only items matching the current avatar's sex
 * and marks which ones are owned and worn.
 */
using drataVio.core;
using drataVio.models;
using static drataVio.models.Constants;
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace prefabs.profile
{	
	public class ItemBoxController : MonoBehaviour 
	{		
		/// <summary>
		/// Ranks that set grid order. An item whose slot is missing here makes the lookup in Init
		/// throw.
		/// </summary>
		private static readonly Dictionary<string, int> slotOrder = new Dictionary<string, int>()
		{
			{ "shirt",		1 },
			{ "logo",		2 },
			{ "vest",		3 },
			{ "pants",		4 },
			{ "shades",		5 },
			{ "beard",		6 },
			{ "hair",		7 }
		};
		
		public AvatarPageController pageController;
		public AvatarItemController avatarItemPrefab;
		
		public GameObject avatarItemContainer;
		
		
		private Dictionary<int, AvatarItemController> _items;
		
		public void Init()
		{
			if (_items != null)
			{
				foreach (var item in _items.Values)
					Destroy(item.gameObject);
			}
			
			_items = new Dictionary<int, AvatarItemController>();
			
			// Items the user owns appear even when they are not buyable.
			var sorted = 
				Models.con.avatarItems.Values.Where(v => v.slot != "avatar")
					.Where(v => v.IsBuyable() || Models.user.avatarItems.ContainsKey(v.id))
						.OrderBy(v => v.sex).ThenBy(v => slotOrder[v.slot]).ThenBy(v => v.slotID);
			
			foreach (var item in sorted)
			{
				var itemController = avatarItemContainer.AddInstance(avatarItemPrefab);
				itemController.Init(pageController, item);
				
				_items.Add(item.id, itemController);
			}
		}
		
		public void Refresh(Dictionary<string, AvatarItem> actives)
		{
			var sex = actives["avatar"].sex;
			
			foreach (var itemController in _items.Values)
			{
				var item = itemController.item;
				if (item.sex != sex)
				{
					itemController.Hide();
					continue;
				}
				
				var bought = Models.user.avatarItems.ContainsKey(item.id);
				// A negative price marks an item as not for sale, so it stays hidden unless the
				// user owns it.
				if (item.price < 0 && !bought)
				{
					itemController.Hide();
					continue;
				}
				
				AvatarItem activeItem;
				var active = actives.TryGetValue(item.slot, out activeItem) && activeItem.id == item.id;
				
				itemController.Show(bought, active);
			}
		}
	}
}
