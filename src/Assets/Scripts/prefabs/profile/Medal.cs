/*
 * One medal tile. SetData records the id, sets a localized title keyed by that id, and registers a
 * resource handler that puts the matching map image on the tile. Unlocked dims a locked tile to
 * quarter opacity through a CanvasGroup expected on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;
using scene;

namespace prefabs.profile
{
    public class Medal : MonoBehaviour
    {
		public Image image;
		public Text title;
        public int medalID { get; private set; }

        public void SetData(int medalID)
        {
            this.medalID = medalID;
            // Id 3, for example, reads the key "map.region.3".
            title.text = Models.i18n.Get("map.region." + medalID);

            ResourceHolder.LoadResourceEvent += (resources) =>
            {
                Sprite sprite;
                if (resources.mapImagesNamed.TryGetValue(medalID, out sprite))
                {
                    image.sprite = sprite;
                }
            };
        }

        public void Unlocked(bool unlocked)
        {
            this.GetComponent<CanvasGroup>().alpha = unlocked ? 1.0f : 0.25f;
        }
    }
}
