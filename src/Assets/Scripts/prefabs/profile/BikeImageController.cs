/*
 * Draws a bike from a dot-separated string of part IDs, one per layer image in field order from
 * frame to tank decal. A part that is not an integer, or fewer than eleven parts, raises
 * ArgumentException. Parts after the eleventh are ignored. The sprites are applied inside a
 * ResourceHolder load handler.
 */
using UnityEngine;
using UnityEngine.UI;
using scene;
using System.Linq;
using drataVio.models;
using drataVio.core;
using System;

namespace prefabs.profile {
	public class BikeImageController : MonoBehaviour {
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

		public void SetBike(string bike) {
			int[] bikeItemIds;

			try {
				// For example, "3.0.…" gives 3 for the frame and 0, the empty slot, for the fork.
				bikeItemIds = bike.Split('.').Select(v => int.Parse(v)).ToArray();
			} catch (Exception e) {
				throw new ArgumentException("bike = " + bike + " cannot be parsed - " + e.Message);
			}

			if (bikeItemIds.Length < 11)
				throw new ArgumentException("bike = " + bike + " doesn't have 11 components");

			ResourceHolder.LoadResourceEvent += delegate (ResourceHolder resources) {
				SetupImage(resources, frame, bikeItemIds[0]);
				SetupImage(resources, fork, bikeItemIds[1]);
				SetupImage(resources, wheels, bikeItemIds[2]);
				SetupImage(resources, fender, bikeItemIds[3]);
				SetupImage(resources, seat, bikeItemIds[4]);
				SetupImage(resources, tank, bikeItemIds[5]);
				SetupImage(resources, bar, bikeItemIds[6]);
				SetupImage(resources, lamp, bikeItemIds[7]);
				SetupImage(resources, exhaust, bikeItemIds[8]);
				SetupImage(resources, decalFrame, bikeItemIds[9]);
				SetupImage(resources, decalTank, bikeItemIds[10]);
			};
		}

		/// <summary>
		/// ID 0 looks up the empty-slot sprite by the image object's name, and any other ID looks
		/// up the bike item sprite. The image's active state follows whether a sprite was found.
		/// </summary>
		private static void SetupImage(ResourceHolder resources, Image image, int id) {
			Sprite sprite;
			if (id == 0) {
				image.SetActive(Models.con.emptyBikeItems.TryGetValue(image.name, out sprite));
				image.sprite = sprite;
			}
			else {
				image.SetActive(resources.bikeItemsNamed.TryGetValue(id, out sprite));
				image.sprite = sprite;
			}
		}
	}
}
