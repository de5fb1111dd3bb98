/*
 * Holds inspector-assigned sprite and texture arrays across scene loads. When enabled, it turns
 * each array into a dictionary keyed by asset name, either the name string or the name parsed as
 * an int, and PrepareLogos then nests these lookups by logo kind and layer. Code that needs the
 * lookups subscribes to LoadResourceEvent: before loading, the subscriber is queued and called
 * once when OnEnable finishes; afterwards, it is called at once. _instance and the pending
 * delegate are static, so the last holder to run Awake is the one handed to listeners.
 */
using System.Collections.Generic;
using UnityEngine;

namespace scene
{
	public class ResourceHolder : MonoBehaviour
	{
		#region Types

		public delegate void SpriteHelperDelegate(Sprite sprite);
		public delegate void LoadResourceDelegate(ResourceHolder resources);

		#endregion

		#region Onload Event

		private static LoadResourceDelegate _loadResource;

		/// <summary>
		/// Subscribers added after loading are invoked immediately and never stored, so remove only
		/// affects ones still queued; each subscriber runs once either way.
		/// </summary>
		public static event LoadResourceDelegate LoadResourceEvent
		{
			add
			{
				if (_instance != null && _instance._loaded)
				{
					value(_instance);
				}
				else
				{
					_loadResource += value;
				}
			}
			remove
			{
				_loadResource -= value;
			}
		}

		#endregion

		#region Sprite Arrays

		public Sprite[] achievements;
		/// <summary>
		/// Int-keyed lookups come from names such as "12", stored under key 12.
		/// </summary>
		public Dictionary<int, Sprite> achievementsNamed;

		public Sprite[] quests;
		public Dictionary<int, Sprite> questsNamed;

		public Sprite[] ranks;
		public Dictionary<int, Sprite> ranksNamed;

		public Sprite[] resources;
		/// <summary>
		/// String-keyed lookups use the sprite name unchanged.
		/// </summary>
		public Dictionary<string, Sprite> resourcesNamed;

		public Sprite[] mapImages;
		public Dictionary<int, Sprite> mapImagesNamed;

		public Sprite[] buildings;
		public Dictionary<string, Sprite> buildingsNamed;

		public Sprite[] buildingIcons;
		public Dictionary<string, Sprite> buildingIconsNamed;

		public Sprite[] units;
		public Dictionary<string, Sprite> unitsNamed;

		public Sprite[] unitIcons;
		public Dictionary<string, Sprite> unitIconsNamed;

		public Sprite[] unitIconsGreen;
		public Dictionary<string, Sprite> unitIconsGreenNamed;

		public Sprite[] unitIconsRed;
		public Dictionary<string, Sprite> unitIconsRedNamed;

		public Sprite[] paymentBgCoins;
		public Dictionary<string, Sprite> paymentBgCoinsNamed;

		public Sprite[] paymentCoins;
		public Dictionary<string, Sprite> paymentCoinsNamed;

		public Sprite[] boosterIcons;
		public Dictionary<string, Sprite> boosterIconsNamed;

		public Sprite[] logoAdminBackground;
		public Dictionary<int, Sprite> logoAdminBackgroundNamed;

		public Sprite[] logoAdminForeground;
		public Dictionary<int, Sprite> logoAdminForegroundNamed;

		public Sprite[] logoAdminMiddle;
		public Dictionary<int, Sprite> logoAdminMiddleNamed;

		public Sprite[] logoGroupBackground;
		public Dictionary<int, Sprite> logoGroupBackgroundNamed;

		public Sprite[] logoGroupForeground;
		public Dictionary<int, Sprite> logoGroupForegroundNamed;

		public Sprite[] logoGroupMiddle;
		public Dictionary<int, Sprite> logoGroupMiddleNamed;

		public Sprite[] logoGroupColor;
		public Dictionary<int, Sprite> logoGroupColorNamed;

		public Sprite[] premiumIcons;
		public Dictionary<string, Sprite> premiumIconsNamed;

		public Sprite[] durationIcons;
		public Dictionary<string, Sprite> durationIconsNamed;

		public Sprite[] skinImages;
		public Dictionary<string, Sprite> skinImagesNamed;

		public Sprite[] skinIcons;
		public Dictionary<string, Sprite> skinIconsNamed;

		/// <summary>
		/// OnEnable builds no lookup for groupMemberStatus.
		/// </summary>
		public Sprite[] groupMemberStatus;
		/// <summary>
		/// Filled by PrepareLogos: first by kind ("admin", "group", "groupBuilder"), then by layer,
		/// then by id.
		/// </summary>
		public Dictionary<string, Dictionary<string, Dictionary<int, Sprite>>> logos;

		public Sprite[] bikeItems;
		public Dictionary<int, Sprite> bikeItemsNamed;

		public Sprite[] decorationImages;
		public Dictionary<int, Sprite> decorationImagesNamed;

		public Sprite[] avatarBg;
		public Dictionary<int, Sprite> avatarBgNamed;

		public Sprite[] avatarFrame;
		public Dictionary<int, Sprite> avatarFrameNamed;

		public Sprite[] avatarItems;
		public Dictionary<int, Sprite> avatarItemsNamed;

		public Texture2D[] patchBackground;
		public Dictionary<int, Texture2D> patchBackgroundNamed;

		public Texture2D[] patchMiddle;
		public Dictionary<int, Texture2D> patchMiddleNamed;

		public Texture2D[] patchForeground;
		public Dictionary<int, Texture2D> patchForegroundNamed;

		public Texture2D patchEmpty;

		#endregion

		private static ResourceHolder _instance;
		private bool _loaded = false;

		/// <summary>
		/// Each holder's Awake takes over _instance, and DontDestroyOnLoad keeps its object alive
		/// across scene loads.
		/// </summary>
		void Awake()
		{
			DontDestroyOnLoad(this);
			_instance = this;
		}

		/// <summary>
		/// Rebuilt on every enable. The dictionary fields are assigned before PrepareLogos, which
		/// stores references to them; in the reverse order, logos would hold null or stale
		/// dictionaries.
		/// </summary>
		void OnEnable()
		{
			TranslateSprites(achievements, out achievementsNamed);
			TranslateSprites(quests, out questsNamed);
			TranslateSprites(ranks, out ranksNamed);
			TranslateSprites(resources, out resourcesNamed);
			TranslateSprites(mapImages, out mapImagesNamed);
			TranslateSprites(buildings, out buildingsNamed);
			TranslateSprites(buildingIcons, out buildingIconsNamed);
			TranslateSprites(units, out unitsNamed);
			TranslateSprites(unitIcons, out unitIconsNamed);
			TranslateSprites(unitIconsGreen, out unitIconsGreenNamed);
			TranslateSprites(unitIconsRed, out unitIconsRedNamed);
			TranslateSprites(paymentBgCoins, out paymentBgCoinsNamed);
			TranslateSprites(paymentCoins, out paymentCoinsNamed);
			TranslateSprites(boosterIcons, out boosterIconsNamed);
			TranslateSprites(logoAdminBackground, out logoAdminBackgroundNamed);
			TranslateSprites(logoAdminMiddle, out logoAdminMiddleNamed);
			TranslateSprites(logoAdminForeground, out logoAdminForegroundNamed);
			TranslateSprites(logoGroupBackground, out logoGroupBackgroundNamed);
			TranslateSprites(logoGroupMiddle, out logoGroupMiddleNamed);
			TranslateSprites(logoGroupForeground, out logoGroupForegroundNamed);
			TranslateSprites(logoGroupColor, out logoGroupColorNamed);
			TranslateSprites(premiumIcons, out premiumIconsNamed);
			TranslateSprites(durationIcons, out durationIconsNamed);
			TranslateSprites(skinImages, out skinImagesNamed);
			TranslateSprites(skinIcons, out skinIconsNamed);
			TranslateSprites(bikeItems, out bikeItemsNamed);
			TranslateSprites(decorationImages, out decorationImagesNamed);
			TranslateSprites(avatarBg, out avatarBgNamed);
			TranslateSprites(avatarFrame, out avatarFrameNamed);
			TranslateSprites(avatarItems, out avatarItemsNamed);
			TranslateTextures(patchBackground, out patchBackgroundNamed);
			TranslateTextures(patchMiddle, out patchMiddleNamed);
			TranslateTextures(patchForeground, out patchForegroundNamed);

			PrepareLogos();

			// _loaded is set before listeners run, so a listener that subscribes again from inside
			// its callback is called at once rather than queued, as long as _instance is this
			// holder.
			_loaded = true;

			if (_loadResource != null)
			{
				_loadResource(_instance);

				// Removing every delegate in the invocation list empties the queue, so queued
				// listeners fire only once.
				foreach (LoadResourceDelegate val in _loadResource.GetInvocationList())
				{
					_loadResource -= val;
				}
			}
		}

		/// <summary>
		/// groupBuilder reuses the group background but takes both foreground and middle from
		/// logoGroupColor. For example, logos["group"]["middle"][3] is the sprite named "3" in
		/// logoGroupMiddle.
		/// </summary>
		private void PrepareLogos()
		{
			logos = new Dictionary<string, Dictionary<string, Dictionary<int, Sprite>>>() {
				{
					"admin", new Dictionary<string, Dictionary<int, Sprite>>() {
						{ "background", logoAdminBackgroundNamed },
						{ "foreground", logoAdminForegroundNamed },
						{ "middle", logoAdminMiddleNamed }
					}
				},
				{
					"group", new Dictionary<string, Dictionary<int, Sprite>>() {
						{ "background", logoGroupBackgroundNamed },
						{ "foreground", logoGroupForegroundNamed },
						{ "middle", logoGroupMiddleNamed }
					}
				},
				{
					"groupBuilder", new Dictionary<string, Dictionary<int, Sprite>>() {
						{ "background", logoGroupBackgroundNamed },
						{ "foreground", logoGroupColorNamed },
						{ "middle", logoGroupColorNamed }
					}
				}
			};
		}

		/// <summary>
		/// The dictionary type of the out parameter picks the overload. A null array fails at
		/// origin.Length, and a repeated name makes Dictionary.Add throw ArgumentException.
		/// </summary>
		private static void TranslateSprites(Sprite[] origin, out Dictionary<string, Sprite> target)
		{
			target = new Dictionary<string, Sprite>(origin.Length);

			foreach (Sprite sp in origin)
			{
				target.Add(sp.name, sp);
			}
		}

		/// <summary>
		/// int.Parse throws FormatException on a non-numeric name like "icon"; "7" and "07" both
		/// parse to 7 and so collide in Add.
		/// </summary>
		private static void TranslateSprites(Sprite[] origin, out Dictionary<int, Sprite> target)
		{
			target = new Dictionary<int, Sprite>(origin.Length);

			foreach (Sprite sp in origin)
			{
				target.Add(int.Parse(sp.name), sp);
			}
		}

		/// <summary>
		/// Same int keying as the sprite overload, applied to the patch textures.
		/// </summary>
		private static void TranslateTextures(Texture2D[] origin, out Dictionary<int, Texture2D> target)
		{
			target = new Dictionary<int, Texture2D>(origin.Length);

			foreach (Texture2D texture in origin)
			{
				target.Add(int.Parse(texture.name), texture);
			}
		}
	}
}
