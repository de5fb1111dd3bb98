/*
 * Shows one medal image on the profile page. SetData registers a resource handler that sets the
 * map image for the id, and keeps the current sprite when none matches.
 */
using UnityEngine;
using UnityEngine.UI;
using drataVio.models;
using scene;
using scene.ui;

namespace prefabs.profile
{
    public class ProfileMedal : MonoBehaviour
    {
		public Image image;

        public void SetData(int medalID)
        {
            ResourceHolder.LoadResourceEvent += (resources) =>
            {
                Sprite sprite;
                if (resources.mapImagesNamed.TryGetValue(medalID, out sprite))
                {
                    image.sprite = sprite;
                }
            };
        }
    }
}
