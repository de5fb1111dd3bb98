/*
 * Holds one shared TutorialStep per tutorial topic, created once as static readonly fields and
 * handed out by accessor methods. Every caller of an accessor gets the same instance, so a step's
 * in-session completion flag is shared. Each condition is a delegate run only when IsDue is
 * called, so it reads the models as they are at that moment rather than when the class is loaded.
 * The step names form the text keys and the keys of the user's read state.
 */
using System.Linq;
using drataVio.models;

namespace drataVio.tutorial
{
	public static class Tutorial
	{
		// steps whose page or view calls them: they show as soon as it opens
		private static readonly TutorialStep _welcome = new TutorialStep("welcome", () => true);
		private static readonly TutorialStep _mainBuilding = new TutorialStep("mainBuilding", () => true);
		private static readonly TutorialStep _map = new TutorialStep("map", () => true);
		private static readonly TutorialStep _menu = new TutorialStep("menu", () => true);
		private static readonly TutorialStep _defense = new TutorialStep("defense", () => true);
		private static readonly TutorialStep _pvp = new TutorialStep("pvp", () => true);
		private static readonly TutorialStep _outpost = new TutorialStep("outpost", () => true);
		private static readonly TutorialStep _barracks = new TutorialStep("barracks", () => true);
		private static readonly TutorialStep _transferWares = new TutorialStep("transferWares", () => true);
		private static readonly TutorialStep _nextlist = new TutorialStep("nextlist", () => true);
		private static readonly TutorialStep _avatar = new TutorialStep("avatar", () => true);
		private static readonly TutorialStep _profile = new TutorialStep("profile", () => true);
		private static readonly TutorialStep _shop = new TutorialStep("shop", () => true);

		// steps that explain a state of the models
		private static readonly TutorialStep _training = new TutorialStep("training", () => GetBuildingLevel("gym") > 0);
		/// <summary>
		/// This and the training step are complementary: for any gym level exactly one of them is
		/// due.
		/// </summary>
		private static readonly TutorialStep _noGym = new TutorialStep("noGym", () => GetBuildingLevel("gym") == 0);
		private static readonly TutorialStep _churchReady = new TutorialStep("churchReady", () => GetBuildingLevel("church") > 0);
		/// <summary>
		/// Due while the town's energy level is below 1.0.
		/// </summary>
		private static readonly TutorialStep _energy = new TutorialStep("energy", () => Models.town.GetEnergyLevel() < 1.0f);
		private static readonly TutorialStep _outpostAvailable = new TutorialStep("outpostAvailable", () => Models.map.hasUnassignedOutpost);
		/// <summary>
		/// Not due while the map's sectors are null, nor while no sector is liberated.
		/// </summary>
		private static readonly TutorialStep _victory = new TutorialStep("victory",
			() => Models.map.sectors != null && Models.map.sectors.Any(s => s.IsLiberated()));
		/// <summary>
		/// Due once the user's iteration is above 1, that is, from the second run of the map.
		/// </summary>
		private static readonly TutorialStep _mapRestarted = new TutorialStep("mapRestarted", () => Models.user.iteration > 1);
		/// <summary>
		/// This and the grouped step below are complementary: which one is due depends only on
		/// whether the user has a group.
		/// </summary>
		private static readonly TutorialStep _groupWarSectorSolo = new TutorialStep("groupWarSectorSolo", () => !Models.user.hasGroup);
		private static readonly TutorialStep _groupWarSectorGrouped = new TutorialStep("groupWarSectorGrouped", () => Models.user.hasGroup);

		private static int GetBuildingLevel(string type)
		{
			Town.Building building;
			// A building type missing from the town counts as level 0, so "gym" absent makes the
			// no-gym step due.
			return Models.town.buildings.TryGetValue(type, out building) ? building.level : 0;
		}

		public static TutorialStep WelcomeStep() { return _welcome; }
		public static TutorialStep MainBuildingStep() { return _mainBuilding; }
		public static TutorialStep TrainingStep() { return _training; }
		public static TutorialStep ChurchReadyStep() { return _churchReady; }
		public static TutorialStep EnergyStep() { return _energy; }
		public static TutorialStep OutpostAvailableStep() { return _outpostAvailable; }
		public static TutorialStep MapStep() { return _map; }
		public static TutorialStep VictoryStep() { return _victory; }
		public static TutorialStep MapRestartedStep() { return _mapRestarted; }
		public static TutorialStep MenuStep() { return _menu; }
		public static TutorialStep DefenseStep() { return _defense; }
		public static TutorialStep PVPStep() { return _pvp; }
		public static TutorialStep NoGymStep() { return _noGym; }
		public static TutorialStep OutpostStep() { return _outpost; }
		public static TutorialStep BarracksStep() { return _barracks; }
		public static TutorialStep TransferWaresStep() { return _transferWares; }
		public static TutorialStep NextlistStep() { return _nextlist; }
		public static TutorialStep AvatarStep() { return _avatar; }
		public static TutorialStep ProfileStep() { return _profile; }
		public static TutorialStep ShopStep() { return _shop; }
		public static TutorialStep GroupWarSectorSoloStep() { return _groupWarSectorSolo; }
		public static TutorialStep GroupWarSectorGroupedStep() { return _groupWarSectorGrouped; }
	}
}
