/*
 * Creates one cart entry for each clothing slot in slotOrder. On Refresh, each entry gets the item
 * for its slot, or null, which hides it.
 */
using drataVio.core;
using static drataVio.models.Constants;
using System.Collections.Generic;
using UnityEngine;

namespace prefabs.profile
{	
	public class CartItemListController : MonoBehaviour
	{
		public AvatarPageController pageController;
		public CartItemController cartItemPrefab;

		private Dictionary<string, CartItemController> _items = new Dictionary<string, CartItemController>();

		/// <summary>
		/// The avatar slot has no entry, so an avatar change never shows up in the cart.
		/// </summary>
		private static readonly string[] slotOrder = new string[]
		{
			"shirt",
			"logo",
			"vest",
			"pants",
			"shades",
			"beard",
			"hair"
		};

		private void Awake()
		{
			foreach (var slot in slotOrder)
			{
				var cartItem = gameObject.AddInstance(cartItemPrefab);
				cartItem.Init(pageController);
				_items.Add(slot, cartItem);
			}
		}
		
		public void Refresh(Dictionary<string, AvatarItem> newItems)
		{
			AvatarItem item;
			foreach (var e in _items)
			{
				// A slot missing from newItems leaves item null, which hides that entry.
				newItems.TryGetValue(e.Key, out item);
				e.Value.SetItem(item);
			}
		}
	}
}
