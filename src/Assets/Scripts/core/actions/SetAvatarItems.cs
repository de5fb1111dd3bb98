/*
 * Saves the chosen avatar items and coin price as one JSON params field. On success it sends one
 * analytics event per newly bought item, including the user ID and the item's price.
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
    public sealed class SetAvatarItems : AbstractUpdate<DefaultResult>
    {
        private readonly List<Int32> _boughtItems;

        public SetAvatarItems(List<Int32> avatarItems, Int32 coinPrice)
            : base("setAvatarItems")
        {
            AddField("params", JsonConvert.SerializeObject(new { avatarItems, coinPrice }));
            // Keeps only items not owned when the request is built, and Except also removes
            // duplicates. For example, chosen [3,7,7,9] with 3 owned gives [7,9].
            _boughtItems = avatarItems.Except(Models.user.avatarItems.Keys).ToList();
        }

        protected override void OnSuccess(DefaultResult result)
        {
            _boughtItems.ForEach(id =>
            {
                // Each price is looked up in Models.con.avatarItems by item ID when the event is
                // sent.
                Analytics.CustomEvent("buyAvatarItem", new Dictionary<string, object>
                    {
                        { "userID", Models.user.userID },
                        { "id", id },
                        { "price", Models.con.avatarItems[id].price }
                    });
            });
        }
    }
}
