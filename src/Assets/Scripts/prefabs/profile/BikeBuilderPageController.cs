/*
 * Lets the user assemble a bike slot by slot without saving until the buy-and-save button.
 * RefreshUser parses the saved bike string into _originals and, on the first call after OnEnable,
 * copies it into _actives. SelectSlot, SelectItem, NextItem, PrevItem and ResetItems edit _actives
 * and then call Refresh, which redraws the preview, the chosen slot's item details and the
 * buttons. Every editing method does nothing while _actives is null, so RefreshUser must run
 * before input takes effect. Saving runs SetBikeItems at once when the chosen items cost no coins,
 * otherwise through Dialog.ConfirmBuy.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.core.actions;
using drataVio.models;
using static drataVio.models.Constants;

/**
 * Controller for the Bike Builder page: the own bike, one item per slot, chosen slot by slot
 * (items not owned yet are bought when the bike is saved).
 */
namespace prefabs.profile
{
    public class BikeBuilderPageController : MonoBehaviour, IProfilePage
    {
        /** The slots in the order of the user's bike string (see BikeImageController). */
        private static readonly string[] SLOTS = { "frame", "fork", "wheels", "fender", "seat", "tank", "bar", "lamp", "exhaust", "decalFrame", "decalTank" };

        /// <summary>
        /// Items of this quality stand for an empty slot: they are never stored in _originals or
        /// _actives and only tell MayBeEmpty that a slot may stay empty.
        /// </summary>
        private const string EMPTY_QUALITY = "empty";

        // =========================================================================
        // PUBLIC INSTANCE VARIABLES (SET IN INSPECTOR)
        // =========================================================================
        public BikePreviewController preview;
        public Text userCoins;

        // chosen slot and its item
        public Text slotTitle;
        public Text itemTitle;
        public Text itemCounter;
        public GameObject priceBox;
        public Text itemPrice;

        public UpgradeButton2 buyAndSaveButton;
        public Button resetButton;

        // =========================================================================
        // PRIVATE INSTANCE FIELDS
        // =========================================================================
        public ProfilePagesController _parent;

        /** The items the bike is saved with, by slot */
        private Dictionary<string, BikeItem> _originals = new Dictionary<string, BikeItem>();

        /** The items chosen on this page, by slot (null until the user is known) */
        private Dictionary<string, BikeItem> _actives;

        /// <summary>
        /// Index into SLOTS of the shown slot; it is only ever set to 0 or to a non-negative
        /// IndexOf result, so SLOTS[_slotIndex] is always valid.
        /// </summary>
        private int _slotIndex;

        /// <summary>
        /// Reopening the page drops unsaved choices, so the next RefreshUser starts again from the
        /// saved bike.
        /// </summary>
        private void OnEnable()
        {
            _actives = null;
            _slotIndex = 0;
        }

        public void RefreshUser()
        {
            userCoins.text = Models.user.coin.ToString("N0");
            // _originals is replaced on every call, while _actives is only copied when null. A
            // user refresh therefore keeps unsaved choices and only moves the baseline they are
            // compared with.
            _originals = ParseBike(_parent.user.bike);

            if (_actives == null)
                _actives = new Dictionary<string, BikeItem>(_originals);

            Refresh();
        }

        public void RefreshGroup()
        {
            // nothing on the bike depends on the group: just redraw the current choice
            if (_actives != null)
                Refresh();
        }

        /// <summary>
        /// Position i of the dot-separated string fills SLOTS[i]. For example, "12.abc" puts item
        /// 12 in "frame" if the constants know it, skips "fork" because "abc" is no number, and
        /// leaves the other nine slots empty. Unknown ids, empty-quality items and positions past
        /// SLOTS are skipped too.
        /// </summary>
        private static Dictionary<string, BikeItem> ParseBike(string bike)
        {
            var items = new Dictionary<string, BikeItem>();
            if (string.IsNullOrEmpty(bike))
                return items;

            var ids = bike.Split('.');
            for (var i = 0; i < SLOTS.Length && i < ids.Length; i++)
            {
                int id;
                BikeItem item;
                if (int.TryParse(ids[i], out id) && Models.con.bikeItems.TryGetValue(id, out item) && item.quality != EMPTY_QUALITY)
                    items[SLOTS[i]] = item;
            }
            return items;
        }

        /** The items the user may put into slot: owned or buyable, by slotID */
        private static List<BikeItem> GetOptions(string slot)
        {
            // The slotID order set here drives both StepItem's cycling and the "n / m" counter.
            return Models.con.bikeItems.Values
                .Where(v => v.slot == slot && v.quality != EMPTY_QUALITY)
                .Where(v => Models.user.bikeItems.ContainsKey(v.id) || v.IsBuyable())
                .OrderBy(v => v.slotID)
                .ToList();
        }

        /** A slot may stay empty if the constants hold an empty item for it */
        private static bool MayBeEmpty(string slot)
        {
            return Models.con.bikeItems.Values.Any(v => v.slot == slot && v.quality == EMPTY_QUALITY);
        }

        public void SelectSlot(string slot)
        {
            // Unknown slot names, and calls before the user is known, change nothing.
            var index = Array.IndexOf(SLOTS, slot);
            if (index < 0 || _actives == null)
                return;

            _slotIndex = index;
            Refresh();
        }

        public void SelectItem(int id)
        {
            BikeItem item;
            if (_actives == null || !Models.con.bikeItems.TryGetValue(id, out item))
                return;

            // Choosing an item also switches the shown slot to that item's slot, even when the
            // item itself is not taken.
            var slotIndex = Array.IndexOf(SLOTS, item.slot);
            if (slotIndex < 0)
                return;
            _slotIndex = slotIndex;

            BikeItem selected;
            if (item.quality == EMPTY_QUALITY ||
                (_actives.TryGetValue(item.slot, out selected) && selected.id == item.id))
            {
                // choosing the empty item, or the chosen one again, empties the slot where it may be empty
                if (MayBeEmpty(item.slot))
                    _actives.Remove(item.slot);
            }
            else if (Models.user.bikeItems.ContainsKey(item.id) || item.IsBuyable())
            {
                // Items neither owned nor buyable are not taken, but Refresh still runs and shows
                // the switched slot.
                _actives[item.slot] = item;
            }

            Refresh();
        }

        public void NextItem()
        {
            StepItem(1);
        }

        public void PrevItem()
        {
            StepItem(-1);
        }

        /** Moves the chosen slot to the next (+1) or previous (-1) item; an empty slot comes before the first item */
        private void StepItem(int step)
        {
            if (_actives == null)
                return;

            var slot = SLOTS[_slotIndex];
            var choices = new List<BikeItem>();
            if (MayBeEmpty(slot))
                choices.Add(null);
            choices.AddRange(GetOptions(slot));

            // No owned or buyable item and no empty item: there is nothing to step through.
            if (choices.Count == 0)
                return;

            BikeItem active;
            _actives.TryGetValue(slot, out active);
            // The null entry matches an empty slot. A chosen item that is not among the choices
            // gives -1.
            var current = choices.FindIndex(v => v == null ? active == null : active != null && v.id == active.id);
            // The double modulo keeps negative steps in range. With choices [empty, A, B],
            // stepping -1 from empty gives (-1 % 3 + 3) % 3 = 2, which is B, and stepping -1 from
            // A gives 0, which is empty. An unmatched current index always lands on the first
            // choice.
            var next = ((current < 0 ? 0 : current + step) % choices.Count + choices.Count) % choices.Count;

            if (choices[next] == null)
                _actives.Remove(slot);
            else
                _actives[slot] = choices[next];

            Refresh();
        }

        public void ResetItems()
        {
            if (_actives == null)
                return;

            // A fresh copy, so later edits to _actives leave _originals untouched.
            _actives = new Dictionary<string, BikeItem>(_originals);
            Refresh();
        }

        public void OnBuyAndSaveClicked()
        {
            // An unchanged bike sends nothing.
            if (_actives == null || EqualItems(_actives, _originals))
                return;

            // Empty slots have no entry, so only filled slots are sent.
            var items = _actives.Values.Select(v => v.id).ToList();
            var cartCoins = GetCartCoins();
            // When the chosen items cost nothing there is nothing to confirm, so the action runs
            // at once.
            if (cartCoins == 0)
            {
                new SetBikeItems(items, cartCoins).SetButton(buyAndSaveButton).Run();
            }
            else
            {
                Dialog.ConfirmBuy(cartCoins, new SetBikeItems(items, cartCoins).SetButton(buyAndSaveButton));
            }
        }

        public void BackToProfile()
        {
            _parent.ShowProfile();
        }

        private void Refresh()
        {
            // Every caller has checked or set _actives first, so it is non-null here.
            var slot = SLOTS[_slotIndex];

            preview.SetData(_actives);
            preview.Hover(slot);

            slotTitle.text = Models.i18n.Get("bike.slot." + slot);

            BikeItem active;
            _actives.TryGetValue(slot, out active);
            ShowItemDetails(slot, active);
            RefreshButtons();
        }

        private void ShowItemDetails(string slot, BikeItem item)
        {
            var options = GetOptions(slot);

            if (item == null)
            {
                itemTitle.text = Models.i18n.Get("bike.item.empty");
                itemCounter.text = string.Empty;
                priceBox.SetActive(false);
                return;
            }

            itemTitle.text = Models.i18n.Get("bike.quality." + item.quality);
            // The counter is 1-based in the GetOptions order: the third of five options shows "3 /
            // 5". An item missing from the options gives FindIndex -1 and so shows "0 / m".
            itemCounter.text = string.Format("{0} / {1}", options.FindIndex(v => v.id == item.id) + 1, options.Count);

            var userPrice = item.GetUserPrice();
            // The price box is hidden whenever the user price is zero or less.
            priceBox.SetActive(userPrice > 0);
            itemPrice.text = userPrice.ToString("N0");
        }

        private void RefreshButtons()
        {
            var changed = !EqualItems(_actives, _originals);

            // Both buttons appear only while the choice differs from the saved bike.
            buyAndSaveButton.SetActive(changed);
            resetButton.SetActive(changed);

            if (!changed)
                return;

            var cartCoins = GetCartCoins();
            if (cartCoins > 0)
            {
                buyAndSaveButton.SetStyle(UpgradeButton2.Style.COINS);
                buyAndSaveButton.SetLabel(Models.i18n.Get("bike.buyAndSave", "price", cartCoins.ToString("N0")));
            }
            else
            {
                buyAndSaveButton.SetStyle(UpgradeButton2.Style.DEFAULT);
                buyAndSaveButton.SetLabel(Models.i18n.Get("save"));
            }
        }

        private int GetCartCoins()
        {
            // Sums GetUserPrice over every chosen item, not only the changed ones.
            return _actives.Values.Sum(v => v.GetUserPrice());
        }

        private static bool EqualItems(Dictionary<string, BikeItem> items1, Dictionary<string, BikeItem> items2)
        {
            foreach (var slot in SLOTS)
            {
                BikeItem i1, i2;
                items1.TryGetValue(slot, out i1);
                items2.TryGetValue(slot, out i2);
                // An empty slot counts as id 0, so two empty slots compare equal. Keys outside
                // SLOTS are never compared.
                var id1 = i1 == null ? 0 : i1.id;
                var id2 = i2 == null ? 0 : i2.id;
                if (id1 != id2)
                    return false;
            }
            return true;
        }
    }
}
