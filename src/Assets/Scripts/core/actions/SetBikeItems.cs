/*
 * Saves the chosen bike items and coin price as one JSON params field. On success it sends an
 * analytics event with user ID and price for each newly bought item.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Newtonsoft.Json;

using UnityEngine;
using UnityEngine.Analytics;

using drataVio.models;

namespace drataVio.core.actions
{
	public sealed class SetBikeItems : AbstractUpdate<DefaultResult>
	{
		private readonly List<Int32> _boughtItems;

		public SetBikeItems(List<Int32> bikeItems, Int32 coinPrice)
			: base("setBikeItems")
		{
			AddField("params", JsonConvert.SerializeObject(new { bikeItems, coinPrice }));
			// Only IDs missing from the owned keys at construction count as bought, each once.
			// Items the user already had send no event.
			_boughtItems = bikeItems.Except(Models.user.bikeItems.Keys).ToList();
		}

		protected override void OnSuccess(DefaultResult result)
		{
			_boughtItems.ForEach(id =>
			{
				Analytics.CustomEvent("buyBikeItem", new Dictionary<string, object>
				    {
				        { "userID", Models.user.userID },
				        { "id", id },
				        { "price", Models.con.bikeItems[id].price }
				    });
			});


		}
	}
}
