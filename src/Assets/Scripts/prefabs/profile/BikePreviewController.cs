/*
 * Shows a bike as stacked slot images and tints a slot on hover. Init builds a map from slot name
 * to Image once, and SetData walks that map. Slots found in the given items get the item's sprite
 * when resources arrive; the other slots fall back to the configured empty sprite or are hidden.
 * The applied items are copied into _actives so that an unchanged item is skipped on the next
 * call. Hover and UnhoverAll only change tints through the same map.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using drataVio.core;
using drataVio.models;
using static drataVio.models.Constants;
using scene;
using scene.ui;

/**
 *  Controller for \ref Assets/drataVio/resources/ui/prefabs/profile/BikePreview.prefab
 */
namespace prefabs.profile
{
    public class BikePreviewController : MonoBehaviour
    {
        // =========================================================================
        // PUBLIC INSTANCE VARIABLES (SET IN INSPECTOR)
        // =========================================================================
        public BikeBuilderPageController pageController;

		// slot images
		public Image frame;
		public Image fork;
		public Image wheels;
		public Image fender;
		public Image seat;
		public Image tank;
		public Image bar;
		public Image lamp;
        public Image exhaust;
        public Image decalFrame;
        public Image decalTank;

        // =========================================================================
        // PRIVATE INSTANCE FIELDS
        // =========================================================================

        /* Map images for slot replacement */
        private Dictionary<string, Image> _preview;

        /** Keep track of current bike items */
        private Dictionary<string, BikeItem> _actives = new Dictionary<string, BikeItem>();

        void Awake()
        {
            // SetData also calls Init, so the map exists even when SetData comes before Awake. The
            // null check turns the second call into a no-op.
            Init();
        }

        private void Init()
        {
            if (_preview != null)
                return;

            // These keys are the slot names the rest of the class uses. SetItem indexes this map
            // with item.slot directly, so item slots are expected to be among these eleven keys.
            _preview = new Dictionary<string, Image>() { 
                { "frame", this.frame }, 
                { "fork", this.fork }, 
                { "wheels", this.wheels }, 
                { "fender", this.fender }, 
                { "seat", this.seat }, 
                { "tank", this.tank }, 
                { "bar", this.bar }, 
                { "lamp", this.lamp }, 
                { "exhaust", this.exhaust }, 
                { "decalFrame", this.decalFrame }, 
                { "decalTank", this.decalTank }
            };
        }

        public void SetData(Dictionary<string, BikeItem> actives)
        {
            Init();
            BikeItem active;

            // Iterates the map's keys rather than the given items, so entries for unknown slots
            // are ignored and every known slot is either set or reset. For example, items {frame,
            // seat} set those two slots and reset the other nine.
            foreach (var slot in _preview.Keys)
            {
                if (actives.TryGetValue(slot, out active))
                {
                    SetItem(active);
                }
                else
                {
                    ResetSlot(slot);
                }
            }

            // The copy is taken after the loop, so SetItem compares against the previous call's
            // items. Copying also means later changes to the caller's dictionary do not affect
            // that comparison.
            _actives = new Dictionary<string, BikeItem>(actives);
        }

        /** Apply highlight color to selected slot */
        public void Hover(string slot)
        {
            // A slot name that matches no key, null included, leaves every image white, the same
            // result as UnhoverAll.
            foreach (var key in _preview.Keys)
            {
                if (key.Equals(slot))
                {
                    _preview[key].color = UiController.HIGHLIGHTED_COLOR;
                }
                else
                {
                    _preview[key].color = Color.white;
                }
            }
        }

        /** Reset color modifications */
        public void UnhoverAll()
        {
            foreach (var key in _preview.Keys)
            {
                _preview[key].color = Color.white;
            }
            return;
        }

        /**
         *  Set the item onto the bike preview.
         */
        private void SetItem(BikeItem item)
        {
            BikeItem active;

            // no change, just return
            if (_actives.TryGetValue(item.slot, out active) && active.id == item.id)
                return;

            // load bikeItem
            ResourceHolder.LoadResourceEvent += (resources) =>
            {
                // Runs in a ResourceHolder.LoadResourceEvent handler that receives the loaded
                // resources. The captured item picks the slot, and an id with no sprite hides the
                // slot instead of keeping its previous sprite.
                var image = _preview[item.slot];
                Sprite sprite;
                if (resources.bikeItemsNamed.TryGetValue(item.id, out sprite))
                {
                    image.sprite = sprite;
                    image.SetActive(true);
                }
                else
                {
                    image.SetActive(false);
                }
            };
        }

        /**
         *  Set slot of bike to empty item.
         */
        private void ResetSlot(string slot)
        {
            // Unlike SetItem, this runs immediately from Models.con.emptyBikeItems, without
            // waiting for the resource event. A slot with no empty sprite is hidden.
            var image = _preview[slot];
            Sprite sprite;
            if (Models.con.emptyBikeItems.TryGetValue(slot, out sprite))
            {
                image.sprite = sprite;
                image.SetActive(true);
            }
            else
            {
                image.SetActive(false);
            }
        }
    }
}
