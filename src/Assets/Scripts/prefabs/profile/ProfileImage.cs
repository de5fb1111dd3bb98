/*
 * Builds a layered avatar from a dot-separated string of integers on the profile, and places the
 * group badge. SetData parses the string and picks layer offsets by the sex of the base avatar
 * item. It then registers a resource handler that assigns sprites: base, shirt and pants are
 * required, while the other five layers may be absent. If the shirt ends up inactive, every layer
 * and the badge are hidden. The badge shows only when the vest is visible and the profile has a
 * group.
 */
using drataVio.core;
using drataVio.models;
using scene;
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/**
 *  Controller for a user images, consists of:
 *      - avatarimage parts (shirt, pants, decorations, etc.)
 *      - user group affiliation badge
 */
namespace prefabs.profile
{
    public class ProfileImage : MonoBehaviour
    {
        // =========================================================================
        // PUBLIC INSTANCE VARIABLES (SET IN INSPECTOR)
        // =========================================================================

        // avatar parts
        public Image avatar;
        public Image shirt;
        public Image pants;
        public Image logo;
        public Image shades;
        public Image beard;
        public Image hair;
        public Image vest;

        public GroupMemberBadge badge;

        public void SetData(drataVio.models.profiles.IUserProfile profile)
        {
            // Indexes 1 to 8 are read: 1 is the base avatar, 2 pants, 3 shirt, and 4 to 8 logo,
            // shades, beard, hair and vest. Index 0 is not used here. For example,
            // "0.12.30.31.0.0.0.5.0" gives avatar 12, pants 30, shirt 31 and hair 5, and hides the
            // logo, shades, beard and vest.
            var parts = profile.image.Split('.');
            int[] values;
            try 
            {
                // Any part that is not an integer, including the empty part between two dots,
                // makes int.Parse throw. That error is rethrown as an ArgumentException quoting
                // the raw string.
                values = parts.Select(v => int.Parse(v)).ToArray();                
            }
            catch (Exception e)
            {
                throw new ArgumentException("valueString = " + profile.image + " cannot be parsed - " + e.Message);
            }

            // The base avatar item decides the layout. Any sex value other than "male" takes the
            // second set of offsets.
            var avatarItem = Models.con.avatarItems[values[1]];
            if (avatarItem.sex == "male")
            {
                // The offsets apply at once, before any sprite arrives. The beard offset is the
                // same in both branches, and the badge moves through localPosition rather than an
                // anchored position.
                this.shirt.rectTransform.anchoredPosition = new Vector2(25, -148);
                this.pants.rectTransform.anchoredPosition = new Vector2(0, -418);
                this.logo.rectTransform.anchoredPosition = new Vector2(78, -187);
                this.shades.rectTransform.anchoredPosition = new Vector2(116, -66);
                this.hair.rectTransform.anchoredPosition = new Vector2(103, 0);
                this.beard.rectTransform.anchoredPosition = new Vector2(115, -78);
                this.vest.rectTransform.anchoredPosition = new Vector2(52, -129);
                this.badge.transform.localPosition = new Vector2(-100.5f, 275);
            }
            else
            {
                this.shirt.rectTransform.anchoredPosition = new Vector2(89, -162);
                this.pants.rectTransform.anchoredPosition = new Vector2(0, -374);
                this.logo.rectTransform.anchoredPosition = new Vector2(92, -202);
                this.shades.rectTransform.anchoredPosition = new Vector2(125, -64);
                this.hair.rectTransform.anchoredPosition = new Vector2(89, 0);
                this.beard.rectTransform.anchoredPosition = new Vector2(115, -78);
                this.vest.rectTransform.anchoredPosition = new Vector2(75, -121);
                this.badge.transform.localPosition = new Vector2(-80.5f, 285);
            }

            // Sprites are assigned only inside this resource handler. The values array and profile
            // are captured, so the handler draws the profile that was passed to this call.
            ResourceHolder.LoadResourceEvent += (resources) =>
            {
                SetupImage(resources, avatar, values[1]);
                SetupImage(resources, shirt, values[3]);
                SetupImage(resources, pants, values[2]);

                SetupImageOptional(resources, logo, values[4]);
                SetupImageOptional(resources, shades, values[5]);
                SetupImageOptional(resources, beard, values[6]);
                SetupImageOptional(resources, hair, values[7]);
                SetupImageOptional(resources, vest, values[8]);

                // SetupImage leaves the shirt inactive when no sprite exists for its id. The whole
                // figure is then hidden rather than shown partially dressed.
                if (!this.shirt.gameObject.activeSelf) 
                {
                    avatar.SetActive(false);
                    shirt.SetActive(false);
                    pants.SetActive(false);
                    logo.SetActive(false);
                    shades.SetActive(false);
                    beard.SetActive(false);
                    hair.SetActive(false);
                    vest.SetActive(false);
                    badge.SetActive(false);
                }

                // An optional vest id of 0, a missing vest sprite, or the full hide above each
                // leave the vest inactive, which also hides the badge.
                if (this.vest.gameObject.activeSelf && profile.group != null)
                {
                    badge.SetColor(profile.group.image);
                    badge.SetRank(profile.groupRank);
                }
                else
                {
                    badge.SetActive(false);
                }
            };
        }

        /** Set fields for avatar box items */
        private static void SetupImage(ResourceHolder resources, Image image, int id)
        {
            DoSetupImage(resources, image, id, false);
        }

        /** Set fields for avatar box items, ignore if id is <= 0. */
        private static void SetupImageOptional(ResourceHolder resources, Image image, int id)
        {
            DoSetupImage(resources, image, id, true);
        }


        /// <summary>
        /// For required layers, an id of 0 or below throws. Inside the resource handler, this ends
        /// the handler before the later layers are set.
        /// </summary>
        private static void DoSetupImage(ResourceHolder resources, Image image, int id, bool optional)
        {
            if (id <= 0)
            {
                if (!optional)
                    throw new ArgumentException("id = " + id + " must be set for image = " + image.name);
                
                image.gameObject.SetActive(false);
                return;
            }

            // setup image
            image.sprite = null;
            Sprite sprite;
            if (resources.avatarItemsNamed.TryGetValue(id, out sprite))
            {
                image.sprite = sprite;
            }

            image.SetActive(image.sprite != null);
        }
    }
}
