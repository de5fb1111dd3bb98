/*
 * Draws a three-layer logo once the logo sprites are available. SetData stores the three layer ids
 * and registers a handler on ResourceHolder.LoadResourceEvent. The handler looks up the sprite
 * tables of the logo type and fills each Image through SetLayer.
 */
using System.Collections.Generic;
using scene;
using UnityEngine;
using UnityEngine.UI;

namespace prefabs
{
    /// <summary>
    /// A logo of three layers (background, middle, foreground) from the logo sprites of ResourceHolder,
    /// given as "background.middle.foreground" (a group's image) or as the three numbers.
    /// </summary>
    public class SimpleLogo : MonoBehaviour
    {
        public Image backgroundImage;
        public Image middleImage;
        public Image foregroundImage;

        public int background;
        public int middle;
        public int foreground;

        public void SetData(string type, string image)
        {
            // Expects exactly three dot-separated numbers: "3.1.7" gives background 3, middle 1
            // and foreground 7. A part that is not a number throws, and so do fewer than three
            // parts; extra parts are ignored.
            var parts = image.Split('.');
            SetData(type, int.Parse(parts[0]), int.Parse(parts[1]), int.Parse(parts[2]));
        }

        public void SetData(string type, int background, int middle, int foreground)
        {
            this.background = background;
            this.middle = middle;
            this.foreground = foreground;

            // The handler uses the parameters captured in this closure, not the fields, so it
            // draws the values passed to this call.
            ResourceHolder.LoadResourceEvent += resources =>
            {
                var layers = resources.logos[type];
                SetLayer(backgroundImage, layers["background"], background);
                SetLayer(middleImage, layers["middle"], middle);
                SetLayer(foregroundImage, layers["foreground"], foreground);
            };
        }

        private static void SetLayer(Image image, Dictionary<int, Sprite> sprites, int id)
        {
            Sprite sprite;
            // An id without a sprite in the table leaves sprite null, so that layer's GameObject
            // is hidden instead of showing a blank image.
            sprites.TryGetValue(id, out sprite);
            image.sprite = sprite;
            image.gameObject.SetActive(sprite != null);
        }
    }
}
