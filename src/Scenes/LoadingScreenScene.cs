using System.Linq;
using drataVio;
using scene;
using UnityEngine;
using static Scenes.SceneParts;

namespace Scenes
{
	/// <summary>
	/// The scene Unity starts with: App (kept for the whole run), the loading screen with its error panels, and the
	/// ResourceHolder (kept too) with the art the code looks up by the names of the game data.
	/// </summary>
	public static class LoadingScreenScene
	{
		public static void Build()
		{
			GameObject resourceRoot = Root("ResourceHolder");
			ResourceHolder resources = Parts(resourceRoot.AddComponent<ResourceHolder>());
			resources.ranks = Sprites(Numbers(1, 8));
			resources.resources = Sprites(new[] { "money", "moneyDepot" }.Concat(TRADE_WARES).Concat(TRADE_WARES.Select(w => w + "Depot")));
			resources.mapImages = Sprites(Numbers(0, 30)); // a region's image, also its medal's and its outpost's
			resources.buildings = Sprites(BUILDINGS);
			resources.buildingIcons = Sprites(BUILDINGS);
			resources.units = Sprites(BATTLE_UNITS.Concat(DEFENSE_UNITS));
			resources.unitIcons = Sprites(BATTLE_UNITS); // the defense unit shares the icon of its attack unit
			resources.boosterIcons = Sprites(ATTACK_BOOSTERS.Concat(DEFENSE_BOOSTERS));
			resources.premiumIcons = Sprites(new[] { "jobExtra", "timeUnits" });
			resources.durationIcons = Sprites(new[] { "pvpProtection" });
			resources.skinImages = Sprites(new[] { "default", "desert" });
			resources.skinIcons = Sprites(new[] { "default", "desert" });
			resources.groupMemberStatus = Sprites(Numbers(0, 3));
			resources.bikeItems = Sprites(Numbers(1, 16));
			resources.avatarItems = Sprites(Numbers(1, 12));
			resources.achievements = Sprites(Numbers(1, 6));
			resources.decorationImages = Sprites(Numbers(1, 2));
			resources.logoGroupBackground = Sprites(Numbers(1, 20)); // a group's image: "background.middle.foreground"
			resources.logoGroupMiddle = Sprites(Numbers(1, 8));
			resources.logoGroupForeground = Sprites(Numbers(1, 8));
			resources.logoGroupColor = Sprites(Numbers(1, 8));
			resources.logoAdminBackground = Sprites(Numbers(1, 1));
			resources.logoAdminMiddle = Sprites(Numbers(1, 1));
			resources.logoAdminForeground = Sprites(Numbers(1, 1));

			GameObject appRoot = Root("App");
			App app = Parts(appRoot.AddComponent<App>());

			GameObject loadingRoot = Root("LoadingScreen");
			LoadingScreenController loading = Parts(loadingRoot.AddComponent<LoadingScreenController>());
			ErrorController errors = Add<ErrorController>(loadingRoot, "Errors");
			loading.errorController = errors;
			app.loadingScreenController = loading;
			app.errorController = errors;

			resourceRoot.SetActive(true);
			appRoot.SetActive(true);
			loadingRoot.SetActive(true);
		}
	}
}
