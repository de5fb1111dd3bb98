using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using battle;
using battle.defense;
using battle.play;
using battle.start;
using drataVio.core;
using drataVio.map;
using drataVio.town;
using prefabs;
using prefabs.profile;
using scene;
using scene.audio;
using scene.ui;
using UnityEngine;
using UnityEngine.UI;
using static Scenes.SceneParts;
using MapCamera = drataVio.map.CameraController;
using TownCamera = drataVio.town.CameraController;

namespace Scenes
{
	/// <summary>
	/// The game: the town, the world map and the battle ground, and the UI (head-up display, overlay, content window).
	/// Pages carry the tag the code opens them with; a page no code names is tagged with its class name in lower camel
	/// case, a tab of a page collection with the collection's tag, a dot and its own.
	/// </summary>
	public static class GameScene
	{
		private static readonly (string tag, Type page)[] CONTENT_PAGES = {
			("news", typeof(NewsPage)),
			("battleBooster", typeof(BattleBoosterPage)),
			("battleDefenseUnit", typeof(BattleDefenseUnitPage)),
			("battleStartUnit", typeof(BattleStartUnitPage)),
			("revengeDetails", typeof(RevengeDetailsPage)),
			("pvpDetails", typeof(PvPDetailsPage)),
			("sectorDetails", typeof(SectorDetailsPage)),
			("groupWarRegistration", typeof(GroupWarRegistrationPage)),
			("groupWarSectorDetails", typeof(GroupWarSectorDetailsPage)),
			("buildingUpgrade", typeof(BuildingUpgradePage)),
			("barracks", typeof(RecruitUnitsPage)), // a recruit page recruits for the building its tag names
			("defense", typeof(RecruitUnitsPage)),
			("menu", typeof(MenuPage)),
			("settings", typeof(SettingsPage)),
			("support", typeof(SupportPage)),
			("supportLB", typeof(SupportPageLB)),
			("money", typeof(MoneyPage)),
			("ranks", typeof(RanksPage)),
			("quests", typeof(QuestsPage)),
			("achievements", typeof(AchievementsPage)),
			("nextList", typeof(NextListPage)),
			("xmasEvent", typeof(XmasEventPage)),
		};

		private static readonly (string tag, Type collection, (string tag, Type page)[] tabs)[] PAGE_COLLECTIONS = {
			("battleReports", typeof(BattleReportPages), new[] {
				("battleReports", typeof(BattleReportsPage)),
				("revenges", typeof(RevengesPage)) }),
			("outpost", typeof(OutpostPages), TRADE_WARES.Select(ware => (ware, typeof(OutpostPage))).ToArray()),
			("messages", typeof(MessagingPages), new[] {
				("user", typeof(ViewThreadsPage)),
				("group", typeof(ViewThreadsPage)),
				("composeMessage", typeof(ComposeMessagePage)) }),
			("rankings", typeof(PageCollection), new[] {
				("battle", typeof(RankingsPage)),
				("liberation", typeof(RankingsPage)),
				("town", typeof(RankingsPage)),
				("group", typeof(RankingsPage)),
				("hof", typeof(HofPage)),
				("groupHof", typeof(HofPage)) }),
			("friends", typeof(PageCollection), new[] {
				("friendlist", typeof(FriendlistPage)),
				("playerSearch", typeof(PlayerSearchPage)) }),
		};

		private static readonly (string tag, Type page)[] FULLSCREEN_PAGES = {
			("nameOrLogin", typeof(NameOrLogin)),
			("loginWithCredentials", typeof(LoginWithCredentials)),
			("enterPin", typeof(EnterPin)),
			("addCredentials", typeof(AddCredentials)),
			("userBlocked", typeof(UserBlocked)),
			("updateWarning", typeof(UpdateWarning)),
			("battleReport", typeof(BattleReport)),
			("group", typeof(GroupPagesController)),
			("groupWarResult", typeof(GroupWarResult)),
			("profile", typeof(ProfilePagesController)),
			("training", typeof(Training)),
			("sectorLiberation", typeof(SectorLiberation)),
		};

		private static readonly (string tag, Type page)[] SHOP_PAGES = {
			("shop_coins", typeof(ShopPageCoins)),
			("shop_items", typeof(ShopPageItems)),
			("shop_skins", typeof(ShopPageSkins)),
			("shop_durationItems", typeof(ShopPageDurationItems)),
		};

		// the languages App sets its locale for (the option's value is its index)
		private static readonly (string code, string title)[] LANGUAGES = {
			("en", "English"), ("de", "Deutsch"), ("fr", "Français"), ("it", "Italiano"),
			("pt", "Português"), ("ru", "Русский"), ("es", "Español"), ("tr", "Türkçe"),
		};

		private const string BATTLE_POSITION = "battlePosition";
		private static readonly string[] LIBERATION_REWARDS = { "money", "coin", "rankPoints" };
		private const string BUILD_BUILDINGS = "build_strategic";
		private const string BUILD_DECORATIONS = "build_decoration";

		private const int BOOSTER_CHARGES = 10; // the most charges of a booster bought at once
		private const int NEWS_WIDTH = 600; // the news page's width for its pictures
		private const int REGIONS = 29;
		private const int SECTORS = 10;
		private const int GROUP_WAR_SECTORS = 10;

		public static void Build()
		{
			GameObject soundRoot = Root("Sound");
			BuildSound(soundRoot);

			GameObject gameRoot = Root("Game");
			GameController game = Parts(gameRoot.AddComponent<GameController>());

			GameObject townRoot = Root("Town");
			TownController town = BuildTown(townRoot);

			GameObject mapRoot = Root("Map");
			MapController map = Parts(mapRoot.AddComponent<MapController>());

			GameObject battleRoot = Root("Battle");
			BattleController battle = BuildBattle(battleRoot, town);

			GameObject contentRoot = Root("Content");
			ContentController content = BuildContent(contentRoot, game, battle);

			GameObject uiRoot = Root("UI");
			UiController ui = Parts(uiRoot.AddComponent<UiController>());
			ui._content = content;
			ui._overlay = BuildOverlay(Add<OverlayController>(uiRoot, "Overlay"));
			ui._headUpDisplay = BuildHeadUpDisplay(Add<HeadUpDisplayController>(uiRoot, "HeadUpDisplay"), game, battle);
			game.chatOverlay = BuildChatOverlay(Add<ChatOverlay>(uiRoot, "ChatOverlay"));
			Add<LoadingIndicator>(uiRoot, "LoadingIndicator"); // shown while a request runs
			town.cameraController.screenFader = Add<ScreenFader>(uiRoot, "ScreenFader", active: false); // shown while the camera moves
			game.feedback = ui._overlay.feedback;

			BuildMap(map, ui._overlay.feedback);
			game.town = town;
			game.map = map;
			game.battle = battle;

			// the town is shown first; the map wakes when it is first shown
			soundRoot.SetActive(true);
			gameRoot.SetActive(true);
			townRoot.SetActive(true);
			battleRoot.SetActive(true);
			contentRoot.SetActive(true);
			uiRoot.SetActive(true);
		}

		private static void BuildSound(GameObject root)
		{
			SoundController sound = Parts(root.AddComponent<SoundController>());
			sound.soundSources = AddEach<AudioSource>(root, NamesOf<Sound>(s => s.name));
			sound.ambientSources = AddEach<AudioSource>(root, NamesOf<AmbientSound>(s => s.name));
			sound.musicSources = AddEach<AudioSource>(root, NamesOf<MusicTrack>(s => s.name));
		}

		#region Town

		private static TownController BuildTown(GameObject root)
		{
			TownController town = Parts(root.AddComponent<TownController>());
			town.cameraController = Add<TownCamera>(root, "Camera");
			town.cameraController.camera = town.cameraController.gameObject.AddComponent<Camera>();
			town.decorations = Child(root, "Decorations");
			Children(town.decorations, Numbers(1, 2), false); // named after the decorations' ids
			Add<SpecialEventsController>(root, "SpecialEvents"); // the Christmas decoration and its "reward ready" sign

			// the town touches its buildings when it wakes, before they do: their parts are set here
			GameObject buildings = Child(root, "Buildings");
			foreach (BuildingController building in AddEach<BuildingController>(buildings, BUILDINGS))
			{
				building.built = Child(building.gameObject, "Built");
				building.ruin = Child(building.gameObject, "Ruin", active: false);
				building.upgradingIcon = Add<Image>(building.gameObject, "UpgradingIcon", active: false);
				building.infoText = Add<Text>(building.gameObject, "InfoText");
				if (PRODUCTION_BUILDINGS.Contains(building.name) || TRADE_WARES.Contains(building.name)) // a trade ware's depot shows its unloading transport
				{
					building.waresIcon = Add<WaresIcon>(building.gameObject, "WaresIcon", active: false);
					building.waresIcon.background = building.waresIcon.gameObject.AddComponent<Image>();
					building.waresIcon.gauge = Child(building.waresIcon.gameObject, "Gauge").transform;
				}
			}
			return town;
		}

		#endregion

		#region Map

		private static void BuildMap(MapController map, FeedbackController feedback)
		{
			GameObject root = map.gameObject;
			map.feedback = feedback;
			map.camera = Add<MapCamera>(root, "Camera");
			map.camera.camera = map.camera.gameObject.AddComponent<Camera>();
			map.camera.map = map;

			map.regionContainer = Child(root, "Regions");
			for (int sort = 0; sort < REGIONS; sort++)
			{
				RegionController region = Add<RegionController>(map.regionContainer, "Region" + sort);
				region.sort = sort;
				region.region = Mesh(region.gameObject, "Region", "region").gameObject;
				region.sectorContainer = Sectors(region.gameObject, SECTORS, "sector");
			}

			map._groupWarRegion = Add<GroupWarRegionController>(root, "GroupWarRegion");
			map._groupWarRegion.region = Mesh(map._groupWarRegion.gameObject, "Region", "groupWarRegion").gameObject;
			map._groupWarRegion.sectorContainer = Sectors(map._groupWarRegion.gameObject, GROUP_WAR_SECTORS, "groupWarSector");

			map._userRegion = Mesh(root, "UserRegion", "userRegion");

			// transports: an icon for each trade ware (loaded, and empty on the way back), a path and its display for each outpost
			map.transportIcons = Child(root, "TransportIcons");
			Children(map.transportIcons, TRADE_WARES.SelectMany(w => new[] { w, w + "Empty" }), false);
			map.transportPaths = Child(root, "TransportPaths");
			foreach (int outpost in OUTPOSTS)
			{
				Add<iTweenPath>(map.transportPaths, outpost.ToString()).pathName = outpost.ToString();
			}
			map.transportPathDisplays = Child(root, "TransportPathDisplays");
			Children(map.transportPathDisplays, OUTPOSTS.Select(o => o.ToString()), false);
		}

		private static GameObject Sectors(GameObject region, int count, string tag)
		{
			GameObject container = Child(region, "Sectors");
			for (int i = 0; i < count; i++)
			{
				Mesh(container, "Sector" + i, tag, 2);
			}
			return container;
		}

		#endregion

		#region Battle

		private static BattleController BuildBattle(GameObject root, TownController town)
		{
			BattleController battle = Parts(root.AddComponent<BattleController>());
			battle.townController = town;
			battle.worldCamera = town.cameraController.camera;
			battle.unitsContainer = Child(root, "Units");
			battle.unitPrefabs = BATTLE_UNITS.Select(u => UnitPrefab(u, u)).ToArray();
			battle.unitNpcPrefabs = BATTLE_UNITS.Select(u => UnitPrefab(u + "Npc", u)).ToArray();
			battle.attackerSpawnPoint = Child(root, "AttackerSpawnPoint");
			battle.defenderSpawnPoint = Child(root, "DefenderSpawnPoint");

			battle.battlePlay = Add<BattlePlayController>(root, "Play", active: false);
			battle.battlePlay.attackerStages = Stages(Child(root, "AttackerStages"), BATTLE_POSITIONS);
			battle.battlePlay.defenderStages = Stages(Child(root, "DefenderStages"), DEFENSE_POSITIONS);
			// the name plates of a battle played show the boosters of their side, an icon each
			foreach (string plate in new[] { "ownNamePlate", "opponentNamePlate" })
			{
				GameObject boosters = Child(battle.battlePlay.gameObject, plate + "Boosters");
				Part<BattlePartyOverlayController>(battle.battlePlay, plate).boosterContainer = boosters.transform;
				AddEach<Image>(boosters, ATTACK_BOOSTERS);
			}

			// the positions stand on the battle ground; the screens set them up as they open
			battle.battleStart = Add<BattleStartController>(root, "Start", active: false);
			battle.battleStart.positions = AddEach<StartPositionController>(Child(root, "StartPositions"), Numbers(1, BATTLE_POSITIONS), BATTLE_POSITION);
			battle.battleStart.opponentPositions = AddEach<PositionController>(Child(root, "OpponentPositions"), Numbers(1, DEFENSE_POSITIONS));

			battle.battleDefense = Add<BattleDefenseController>(root, "Defense", active: false);
			battle.battleDefense.positions = AddEach<DefensePositionController>(Child(root, "DefensePositions"), Numbers(1, DEFENSE_POSITIONS), BATTLE_POSITION);
			return battle;
		}

		/// <summary>
		/// A unit's prefab (the n-th offense unit's serves the n-th defense unit too): the unit with its animator, whose
		/// controller plays its clips; a shot lasts as long as the unit's shooting loop, its behaviours end the shot and the death.
		/// </summary>
		private static GameObject UnitPrefab(string name, string type)
		{
			GameObject prefab = Prefab(name);
			UnitController unit = Parts(prefab.AddComponent<UnitController>());
			unit.animator = prefab.AddComponent<Animator>();
			unit.animator.runtimeAnimatorController = new RuntimeAnimatorController()
				.AddState("dead", "dead", 1f, typeof(UnitDeadStateMachine))
				.AddState("shooting", "shooting", UnitController.shootLoopTime[type], typeof(UnitShootStateMachine))
				.AddState("running", "running", 1f)
				.AddState("idle", null, 1f);
			return prefab;
		}

		/// <summary>Where the units of a side stand in each of the three stages of a battle played.</summary>
		private static BattlePlayController.PositionStages Stages(GameObject parent, int positions)
		{
			PositionController[] Stage(int stage) => AddEach<PositionController>(Child(parent, "Stage" + stage), Numbers(1, positions));
			return new BattlePlayController.PositionStages { stage0 = Stage(0), stage1 = Stage(1), stage2 = Stage(2) };
		}

		#endregion

		#region Content window

		private static ContentController BuildContent(GameObject root, GameController game, BattleController battle)
		{
			ContentController content = Parts(root.AddComponent<ContentController>());
			Window window = content.window = Add<Window>(root, "Window"); // hides itself until a page shows
			window.title = Add<Text>(window.gameObject, "Title").gameObject;
			window.content = Add<Image>(window.gameObject, "Content").gameObject;
			window.tabs = Child(window.gameObject, "Tabs");
			window.contentPrefabs = Child(window.gameObject, "Pages", active: false);

			foreach (var (tag, type) in CONTENT_PAGES)
			{
				Page page = (Page)Add(window.contentPrefabs, type, tag, tag, false);
				switch (page)
				{
					case SectorDetailsPage p: p.battleController = battle; break;
					case PvPDetailsPage p: p.battleController = battle; break;
					case RevengeDetailsPage p: p.battleController = battle; break;
					case GroupWarSectorDetailsPage p: p.battleController = battle; BuildGroupWarSectorDetails(p); break;
					case GroupWarRegistrationPage p: BuildGroupWarRegistration(p); break;
					case BuildingUpgradePage p: p.type = BUILDINGS[0]; BuildUpgradePage(p); break; // until the building menu sets the one tapped
					case NextListPage p: p.itemPrefab._nextListIcons = Sprites(new[] { "building", "unit" }); break; // by the job's class
					case BattleStartUnitPage p:
						p.buttons = AddEach<UnitSelector>(p.gameObject, BATTLE_UNITS);
						Amount(p, "input", "slider", p.OnInputChange, p.OnSliderChange);
						break;
					case BattleDefenseUnitPage p:
						p.buttons = AddEach<UnitSelector>(p.gameObject, DEFENSE_UNITS);
						Array.ForEach(p.buttons, b => Wired(b));
						Amount(p, "input", "slider", p.OnInputChange, p.OnSliderChange);
						Wired(p);
						break;
					case BattleBoosterPage p:
						Amount(p, "input", "slider", p.OnInputChange, p.OnSliderChange).maxValue = BOOSTER_CHARGES;
						Wired(p);
						break;
					case RecruitUnitsPage p: Amount(p, "inputNum", "sliderNum", p.OnInputValueChanged, p.OnSliderChanged); break;
					case MenuPage p: p.gameController = game; break;
					case SettingsPage p: BuildSettings(p); break;
					case QuestsPage p: Part<Slider>(Rows<QuestEntity>(p, p.questScroller), "_progress").maxValue = 100; break; // progress in percent
					case SupportPage p: Part<Dropdown>(p, "_categoryDropdown").onValueChanged.AddListener(value => p.OnCategoryChange()); break; // the caption's style
					case RanksPage p: p.leftCol = Child(p.gameObject, "LeftCol"); p.rightCol = Child(p.gameObject, "RightCol"); Part<Slider>(p, "progress").maxValue = 100; break; // progress in percent
					case NewsPage p: // the text and the picture are prefabs, not shown; a picture fits the page's width
						p.textElement = Parts(Resources.Load<Text>("textElement"));
						p.imageElement = Parts(Resources.Load<NewsImage>("imageElement"));
						p.imageElement.GetComponent<RectTransform>().sizeDelta = new Vector2(NEWS_WIDTH, 0);
						break;
					case AchievementsPage p: AchievementRows(p, p.acvScroller); break;
				}
			}

			foreach (var (tag, type, tabs) in PAGE_COLLECTIONS)
			{
				PageCollection collection = (PageCollection)Add(window.contentPrefabs, type, tag, tag, false);
				foreach (var (tabTag, tabType) in tabs)
				{
					TabPage page = (TabPage)Add(collection.gameObject, tabType, tabTag, tag + "." + tabTag, false);
					switch (page)
					{
						case OutpostPage p: p.type = tabTag; BuildOutpostSections(p); break;
						case ViewThreadsPage p: p.type = tabTag; break;
						case RankingsPage p: p.rankingType = tabTag; break;
						case HofPage p: p.rankingType = tabTag; break;
					}
					BuildLists(page);
				}
			}
			return content;
		}

		/// <summary>The upgrade page's costs, requirement and effects, each shown in its container.</summary>
		private static void BuildUpgradePage(BuildingUpgradePage page)
		{
			Inside(page, "costsContainer", "money", "time");
			page.money.amount = Add<Text>(page.money.gameObject, "amount"); // the page shows its costs as it wakes, before they do
			page.time.amount = Add<Text>(page.time.gameObject, "amount");
			Inside(page, "requirementContainer", "requirementText");
			Inside(page, "defaultEffect", "defaultEffectIcon", "defaultEffectText");
			Inside(page, "storageEffect", "storageEffectIcon", "storageEffectText", "storageEffectBar");
		}

		/// <summary>The settings' rows: a switch for each setting (named after it), the language list, the linked accounts, delete and reset.</summary>
		private static void BuildSettings(SettingsPage page)
		{
			foreach (SettingsEntity row in AddEach<SettingsEntity>(page.gameObject, new[] { "music", "sound", "buildingLevel", "chat", "chat_global" }))
			{
				row.settingName = row.name;
			}
			Add<PushSettingsEntity>(page.gameObject, "pushMessages").settingName = "pushMessages";
			Add<SettingsEntity>(page.gameObject, "friendlist").settingName = "friendlist";

			// each language's option shows its flag, named after its language code
			ListBox languages = Part<ListBox>(Add<LanguageSettingsEntity>(page.gameObject, "language"), "languageOptions");
			languages.titleText = Add<Text>(languages.gameObject, "Title");
			languages.changeTitleToSelectedOption = true;
			Sprite[] flags = Sprites(LANGUAGES.Select(l => l.code));
			languages.options = LANGUAGES.Select((l, i) => new ListBox.Option(i, l.title, flags[i])).ToList();

			Add<WebAccountSettingEntity>(page.gameObject, "webAccount");
			Add<FacebookSettingEntity>(page.gameObject, "facebook");
			Add<PlayAccountSettingEntity>(page.gameObject, "playAccount");
			Add<DeleteAccountSettingEntity>(page.gameObject, "delete");
			Add<ResetAccountSettingEntity>(page.gameObject, "reset");
		}

		/// <summary>
		/// A component as its prefab holds it where others touch it before it first wakes (its parent wakes first, or its
		/// opener hands it its data first): each reference still unset is a child named after the field, wired the same way.
		/// </summary>
		private static T Wired<T>(T component) where T : Component
		{
			foreach (FieldInfo field in component.GetType().GetFields(BindingFlags.Public | BindingFlags.Instance))
			{
				if (field.GetValue(component) != null)
				{
					continue;
				}
				if (field.FieldType == typeof(GameObject) || field.FieldType == typeof(Transform))
				{
					GameObject child = Child(component.gameObject, field.Name);
					field.SetValue(component, field.FieldType == typeof(Transform) ? (object)child.transform : child);
				}
				else if (typeof(Component).IsAssignableFrom(field.FieldType) && !field.FieldType.IsAbstract)
				{
					Component part = Add(component.gameObject, field.FieldType, field.Name);
					field.SetValue(component, part.GetType().Assembly == typeof(Component).Assembly ? part : Wired(part));
				}
			}
			return component;
		}

		/// <summary>An amount a page is given by typing or sliding: the field and the slider each run the page's handler as they change.</summary>
		private static Slider Amount(Component page, string input, string slider, Action onInput, Action onSlider)
		{
			InputField field = Part<InputField>(page, input);
			field.textComponent = Add<Text>(field.gameObject, "Text");
			field.onValueChanged.AddListener(_ => onInput());
			Slider amount = Part<Slider>(page, slider);
			amount.wholeNumbers = true;
			amount.onValueChanged.AddListener(_ => onSlider());
			return amount;
		}

		/// <summary>The registration for the next group war: who registered the group, shown in a frame of its own.</summary>
		private static void BuildGroupWarRegistration(GroupWarRegistrationPage page)
		{
			GameObject registration = Child(page.gameObject, "registration");
			page.regText = Add<Text>(registration, "regText");
			page.logo = Add<Logo>(registration, "logo");
		}

		/// <summary>
		/// A group-war sector: its owner with the owner's rank and group, each in a frame shown for a player only, the battle
		/// running there with its countdown, the units it holds, and the attack button (dimmed while a battle runs there).
		/// </summary>
		private static void BuildGroupWarSectorDetails(GroupWarSectorDetailsPage page)
		{
			page.activeBattleIndicator = Child(page.gameObject, "activeBattleIndicator");
			page.activeBattleCountdown = Add<Text>(page.activeBattleIndicator, "activeBattleCountdown");
			page.rankContainer = Child(page.gameObject, "rankContainer");
			page.rankIcon = Add<Image>(page.rankContainer, "rankIcon");
			page.rankName = Add<Text>(page.rankContainer, "rankName");
			page.groupContainer = Child(page.gameObject, "groupContainer");
			page.groupImage = Add<Logo>(page.groupContainer, "groupImage");
			page.groupName = Add<Text>(page.groupContainer, "groupName");
			page.unitContainer = Child(page.gameObject, "unitContainer");
			page.startBattle = Add<Button>(page.gameObject, "startBattle");
			page.startBattle.gameObject.AddComponent<CanvasGroup>();
		}

		/// <summary>The sections of an outpost page, found by their names among the children of its sections.</summary>
		private static void BuildOutpostSections(OutpostPage page)
		{
			GameObject sections = Child(page.gameObject, "Sections");
			page.sections = sections.transform;
			Add<OutpostSectionHint>(sections, "Hint", active: false);
			Add<OutpostSectionBuildings>(sections, "Buildings", active: false);
			OutpostSectionTransport transport = Add<OutpostSectionTransport>(sections, "Transport", active: false);
			transport.button = Add<Button>(transport.gameObject, "button");
			transport.button.gameObject.AddComponent<Image>(); // the button shows the step in its colour
			Add<OutpostSectionList>(sections, "List", active: false);
			Add<OutpostSectionSell>(sections, "Sell", active: false).resources = Sprites(TRADE_WARES);
		}

		/// <summary>The lists whose rows point to a page, or are made of several items.</summary>
		private static void BuildLists(TabPage page)
		{
			switch (page)
			{
				case BattleReportsPage p:
					p.stateSprites = Sprites(Numbers(0, 10));
					Rows<BattleEntry>(p, p.reportScroller);
					break;
				case RevengesPage p:
					p.brp = p.transform.parent.GetComponentInChildren<BattleReportsPage>(true);
					Rows<RevengeEntry>(p, p.revengeScroller)._page = p.brp;
					break;
				case ViewThreadsPage p:
					ViewThreadPage thread = Rows<ThreadItem>(p, p.threadScroller).threadDisplay = Part<ViewThreadPage>(p, "threadDisplay", false);
					thread.postList = Child(thread.gameObject, "postList");
					thread.otherPostPrefab = Parts(Resources.Load<ThreadPost>("otherPostPrefab"));
					thread.replyInput = Add<InputField>(thread.gameObject, "replyInput");
					thread.replyInput.onValueChanged.AddListener(_ => thread.OnReplyValueChanged());
					WakeOnce(thread);
					break;
				case ComposeMessagePage p:
					p.recipientsList = Child(p.gameObject, "recipientsList");
					p.choiceContainer = Child(p.gameObject, "choiceContainer", active: false);
					p.message = Add<InputField>(p.gameObject, "message");
					p.message.onValueChanged.AddListener(_ => p.OnMessageValueChanged());
					break;
				case FriendlistPage p:
					FriendlistRowEntity row = Rows<FriendlistRowEntity>(p, p.friendlistScroller);
					row.friendlistItems = AddEach<FriendlistItem>(row.gameObject, Numbers(0, 5));
					foreach (FriendlistItem item in row.friendlistItems)
					{
						item._colorOnline = Color.green; // the online dot's colors
						item._colorOffline = Color.black;
					}
					Part<InvitationPopup>(p, "invitationPopup", false);
					break;
				case PlayerSearchPage p:
					PlayerSearchResultEntry entry = Rows<PlayerSearchResultEntry>(p, p.playerSearchScroller);
					entry.addFriend = Add<Button>(entry.gameObject, "addFriend");
					entry.removeFriend = Add<Button>(entry.gameObject, "removeFriend");
					Add<Text>(entry.addFriend.gameObject, "Label").gameObject.AddComponent<drataVio.core.Translator>()._key = "profile.addFriend";
					Add<Text>(entry.removeFriend.gameObject, "Label").gameObject.AddComponent<drataVio.core.Translator>()._key = "profile.removeFriend";
					break;
				case RankingsPage p: // a ranking entry shows the medal of the first three places, or the plain one
					Part<RankingEntry>(p, "_myRank")._positionSprites = Sprites(Numbers(1, 4));
					Rows<RankingEntry>(p, p.rankingScroller)._positionSprites = Sprites(Numbers(1, 4));
					break;
				case HofPage p:
					Part<RankingEntry>(p, "myRank")._positionSprites = Sprites(Numbers(1, 4));
					Part<RankingEntry>(p, "myRankToggle")._positionSprites = Sprites(Numbers(1, 4));
					Rows<RankingEntry>(p, p.rankingScroller)._positionSprites = Sprites(Numbers(1, 4));
					p.leaders = AddEach<HofLeader>(p.gameObject, Numbers(1, 3)).ToList();
					Part<ListBox>(p, "_ddlMonth").changeTitleToSelectedOption = true; // shows the month picked
					// the month's whole ranking shows when asked for
					p.currentRanking = Child(p.gameObject, "CurrentRanking", active: false);
					p.rankingScroller.transform.parent.SetParent(p.currentRanking.transform, false);
					break;
			}
		}

		/// <summary>A part the code fills before it first shows it: woken once on its own (its blank parts made, as a scene file holds them), then back in its place, hidden.</summary>
		private static void WakeOnce(Component part)
		{
			Transform owner = part.transform.parent;
			part.transform.SetParent(null, false);
			part.gameObject.SetActive(true);
			part.gameObject.SetActive(false);
			part.transform.SetParent(owner, false);
		}

		#endregion

		#region Overlay

		/// <summary>The tabs, pages and borders of an overlay panel (the shop, the build overlay), all sliding in and out with it.</summary>
		private static (Transform tabs, Transform pages, Transform borders) SlidingPanel(Component panel)
		{
			Transform[] parts = new[] { "Tabs", "Pages", "Borders" }.Select(name => Child(panel.gameObject, name).transform).ToArray();
			foreach (Transform part in parts.Prepend(panel.transform))
			{
				part.gameObject.AddComponent<Animator>();
			}
			return (parts[0], parts[1], parts[2]);
		}

		private static OverlayController BuildOverlay(OverlayController overlay)
		{
			GameObject root = overlay.gameObject;

			overlay.shop = Add<Shop>(root, "Shop", active: false);
			(overlay.shop.tabs, overlay.shop.pages, overlay.shop.borders) = SlidingPanel(overlay.shop);
			foreach (var (tag, type) in SHOP_PAGES)
			{
				Add<Button>(overlay.shop.tabs.gameObject, tag, tag);
				if (Add(overlay.shop.pages.gameObject, type, tag, tag, false) is ShopPageItems itemsPage) // a bought item hides its price
				{
					Inside(itemsPage.itemPrefab.AddComponent<ShopItemDefault>(), "priceContainer", "price");
				}
			}

			overlay.build = Add<Build>(root, "Build", active: false);
			(overlay.build.tabs, overlay.build.pages, overlay.build.borders) = SlidingPanel(overlay.build);
			foreach (string tag in new[] { BUILD_BUILDINGS, BUILD_DECORATIONS })
			{
				Add<Button>(overlay.build.tabs.gameObject, tag, tag);
			}
			// the items wake before the script that fills them in: it sits behind them
			GameObject buildings = Child(overlay.build.pages.gameObject, BUILD_BUILDINGS, BUILD_BUILDINGS, false);
			BuildItem[] items = AddEach<BuildItem>(Child(buildings, "Items"), BUILDINGS);
			foreach (BuildItem item in items)
			{
				Inside(item, "costsContainer", "money", "time");
				Inside(item, "additional", "additionalInfo");
			}
			Add<BuildPageItems>(buildings, "BuildPageItems").buildItems = items;
			DecorationPage decorations = Add<DecorationPage>(overlay.build.pages.gameObject, BUILD_DECORATIONS, BUILD_DECORATIONS, false);
			decorations.container = Child(decorations.gameObject, "Items");
			Inside(decorations.prefab, "costsContainer", "money");
			Inside(decorations.prefab, "btnActivate", "btnActivateImage", "btnActivateText");

			overlay.fullscreenWindow = Add<FullscreenWindowController>(root, "Fullscreen", active: false);
			foreach (var (tag, type) in FULLSCREEN_PAGES)
			{
				Component page = Add(overlay.fullscreenWindow.gameObject, type, tag, tag, false);
				switch (page)
				{
					case SectorLiberation p:
						overlay.sectorLiberation = p;
						p.rewardContainer = Child(p.gameObject, "rewardContainer").transform;
						foreach (LiberationRewardItem reward in AddEach<LiberationRewardItem>(p.rewardContainer.gameObject, LIBERATION_REWARDS))
						{
							reward.type = reward.name;
						}
						break;
					case GroupWarResult p: overlay.groupWarResult = p; BuildGroupWarResult(p); break;
					case BattleReport p:
						overlay.battleReport = p;
						// the remains of each unit of a side, in the order of its units
						p.myRemainingUnits = Child(p.gameObject, "myRemainingUnits").transform;
						p.opponentRemainingUnits = Child(p.gameObject, "opponentRemainingUnits").transform;
						AddEach<RemainingUnit>(p.myRemainingUnits.gameObject, Numbers(1, BATTLE_UNITS.Length));
						AddEach<RemainingUnit>(p.opponentRemainingUnits.gameObject, Numbers(1, DEFENSE_UNITS.Length));
						break;
					case ProfilePagesController p: BuildProfile(p); break;
					case GroupPagesController p: BuildGroup(p); break;
					case Training p: BuildTraining(p); break;
					case NameOrLogin p:
						Input(p, "input", p.OnUsernameValueChanged);
						p.hintText = Add<Text>(p.hintContainer = Child(p.gameObject, "hintContainer", active: false), "hintText"); // the hint in its box
						break;
					case LoginWithCredentials p: Input(p, "usernameOrEmailInput", p.OnUsernameOrEmailValueChanged); break;
					case EnterPin p: Input(p, "pinInput", p.OnPinValueChanged); break;
					case AddCredentials p: Input(p, "emailInput", p.OnEmailInputChanged); break;
				}
				if (tag == "nameOrLogin" || tag == "userBlocked") // the fixed labels, translated
				{
					foreach (string key in new[] { tag + ".title", tag + ".text" })
					{
						Add<Text>(page.gameObject, key).gameObject.AddComponent<Translator>()._key = key;
					}
				}
			}

			overlay.feedback = Add<FeedbackController>(root, "Feedback");
			Inside(overlay.feedback, "panel", "titleText", "messageText"); // the texts show and hide with their panel
			overlay.paymentPopup = Add<PaymentPopup>(root, "PaymentPopup", active: false);
			Add<PaymentPopupPage>(overlay.paymentPopup.gameObject, "PaymentPopupPage"); // the offer's products
			overlay.dialog = Add<Dialog>(root, "Dialog", active: false);
			return overlay;
		}

		/// <summary>An input field of a page, on its background image, whose typing runs the page's check of it.</summary>
		private static void Input(Component page, string field, Action check)
		{
			InputField input = Part<InputField>(page, field);
			input.gameObject.AddComponent<Image>();
			input.onValueChanged.AddListener(text => check());
		}

		/// <summary>The profile's pages: one shows at a time.</summary>
		private static void BuildProfile(ProfilePagesController profile)
		{
			foreach (string page in new[] { "profile", "medals", "achievements", "avatar", "showRoom", "bikeBuilder" })
			{
				Part<Component>(profile, page, false);
			}
			// the profile's boxes and buttons hold their own texts and fields
			ProfilePageController own = profile.profile;
			own.usernameBox = Child(own.gameObject, "usernameBox");
			own.usernameText = Add<Text>(own.usernameBox, "usernameText");
			own.editUsernameButton = Add<Button>(own.usernameBox, "editUsernameButton");
			own.editUsernameBox = Child(own.gameObject, "editUsernameBox", active: false);
			own.usernameInput = Add<InputField>(own.editUsernameBox, "usernameInput");
			own.addFriend = Add<Button>(own.gameObject, "addFriend");
			own.addFriendText = Add<Text>(own.addFriend.gameObject, "addFriendText");
			own.removeFriend = Add<Button>(own.gameObject, "removeFriend");
			own.removeFriendText = Add<Text>(own.removeFriend.gameObject, "removeFriendText");
			own.sendMailBox = Child(own.gameObject, "sendMailBox", active: false);
			own.sendMailInput = Add<InputField>(own.sendMailBox, "sendMailInput");
			AchievementRows(profile.achievements, profile.achievements.acvScroller);
			Part<BikePreviewController>(profile.bikeBuilder, "preview");
			profile.bikeBuilder.priceBox = Child(profile.bikeBuilder.gameObject, "priceBox");
			profile.bikeBuilder.itemPrice = Add<Text>(profile.bikeBuilder.priceBox, "itemPrice");
			profile.avatar.itemDetailBox = Child(profile.avatar.gameObject, "itemDetailBox");
			profile.avatar.itemTitle = Add<Text>(profile.avatar.itemDetailBox, "itemTitle");
			profile.avatar.priceBox = Child(profile.avatar.itemDetailBox, "priceBox");
			profile.avatar.itemPrice = Add<Text>(profile.avatar.priceBox, "itemPrice");
			Part<AvatarChangeController>(profile.avatar, "avatarChange");
			Part<AvatarIconHolder>(profile.avatar, "iconHolder").avatarIcons = Sprites(Numbers(1, 12));
			Part<ItemBoxController>(profile.avatar, "itemBox");
			CartItemListController cart = Part<CartItemListController>(profile.avatar, "cartItemList");
			cart.cartItemPrefab = Add<CartItemController>(cart.gameObject, "cartItem", active: false); // a cart item shows once it holds an item
			WakeOnce(profile.profile); // filled with the user before it shows
		}

		/// <summary>
		/// An achievements page's bars in percent (the content page finds a bar's label in it) and its rows of two
		/// achievements, each with its bar, shown faded or not by its canvas group.
		/// </summary>
		private static void AchievementRows(Component page, AchievementScroller scroller)
		{
			foreach (string bar in new[] { "progressAcv", "progressStages", "progressScore" })
			{
				Slider slider = Part<Slider>(page, bar);
				slider.maxValue = 100;
				if (page is AchievementsPage)
				{
					Add<Text>(slider.gameObject, "label");
				}
			}
			AchievementRowEntity row = Rows<AchievementRowEntity>(page, scroller);
			row.left = Add<AchievementEntity>(row.gameObject, "left");
			row.right = Add<AchievementEntity>(row.gameObject, "right");
			foreach (AchievementEntity entity in new[] { row.left, row.right })
			{
				entity.gameObject.AddComponent<CanvasGroup>();
				Part<Slider>(entity, "_progress").maxValue = 100;
			}
		}

		/// <summary>The group pages: search, create, and the own group with its group wars, member editor and logo editor.</summary>
		private static void BuildGroup(GroupPagesController group)
		{
			SearchResultGroup result = Part<SearchResultGroup>(Part<SearchPage>(group, "searchPage", false), "result", false);
			result.membersContainer = Child(result.gameObject, "membersContainer");
			result.acvContainer = Child(result.gameObject, "acvContainer");
			LogoBuilder(Part<LogoBuilderPage>(Part<CreatePage>(group, "createPage", false), "logo"));
			MyGroupPage own = Part<MyGroupPage>(group, "myGroupPage", false);
			own.membersContainer = Child(own.gameObject, "membersContainer");
			own.acvContainer = Child(own.gameObject, "acvContainer");
			GroupWarsPage wars = Part<GroupWarsPage>(own, "gwPage", false);
			GroupWarListEntry war = Rows<GroupWarListEntry>(wars, wars.listScroller);
			war.result = Add<Button>(war.gameObject, "result");
			war.result.gameObject.AddComponent<Image>(); // coloured by the war's result
			MemberEditor(Part<MemberPage>(own, "memberEditor", false));
			LogoBuilder(Part<LogoBuilderPage>(own, "logoEditor", false));
		}

		/// <summary>The member editor: a toggle for each group rank (one on at a time, as in a toggle group), the badge's colours.</summary>
		private static void MemberEditor(MemberPage page)
		{
			foreach (RankToggle rank in page.rankToggles = AddEach<RankToggle>(page.gameObject, Numbers(1, 3)).ToList())
			{
				rank.rank = int.Parse(rank.name);
				rank.toggle = Add<Toggle>(rank.gameObject, "toggle");
				rank.toggle.onValueChanged.AddListener(on =>
				{
					page.rankToggles.Where(other => on && other != rank).ToList().ForEach(other => other.isOn = false);
					page.OnToggleSelect();
				});
			}
			page.memberBadge = Add<GroupMemberBadge>(page.gameObject, "memberBadge");
			page.memberBadge.colors = Enumerable.Range(1, 8).Select(i => new Color(i / 8f, i / 8f, i / 8f)).ToArray(); // a logo layer's colours
		}

		/// <summary>A group war's result: the overview, and the details with a list of member scores for each side.</summary>
		private static void BuildGroupWarResult(GroupWarResult result)
		{
			Part<GroupWarOverview>(result, "overview", false);
			GroupWarDetails details = Part<GroupWarDetails>(result, "details", false);
			details.myMemberStatsContainer = Child(details.gameObject, "myMemberStatsContainer");
			details.opponentMemberStatsContainer = Child(details.gameObject, "opponentMemberStatsContainer");
		}

		private static void LogoBuilder(LogoBuilderPage page)
		{
			page._previewLayer = Child(page.gameObject, "previewLayer");
			page._selectorContainer = Child(page.gameObject, "selectorContainer");
			string[] layers = { "background", "middle", "foreground" };
			page._layerSelectors = AddEach<LogoLayerSelector>(page.gameObject, layers);
			foreach (LogoLayerSelector selector in page._layerSelectors)
			{
				selector._layerName = selector.name;
			}
		}

		/// <summary>Training: a tab for each unit (named after its type) and the skills of the unit picked.</summary>
		private static void BuildTraining(Training training)
		{
			foreach (TrainingUnit unit in AddEach<TrainingUnit>(Add<Navigation>(training.gameObject, "Navigation").gameObject, BATTLE_UNITS.Concat(DEFENSE_UNITS)))
			{
				unit.type = unit.name;
				TrainingUnitParts(unit);
			}
			SkillManager skills = Part<SkillManager>(training, "skillManager");
			TrainingUnitParts(Part<TrainingUnit>(Part<UnitDisplay>(skills, "unitDisplay"), "unit")).type = BATTLE_UNITS[0];
			Wired(skills); // the page disables it as it opens, before it wakes
		}

		/// <summary>A unit of the training page, which refreshes it as it opens, before it wakes; its unlock hint is on its lock.</summary>
		private static TrainingUnit TrainingUnitParts(TrainingUnit unit)
		{
			unit.locked = Child(unit.gameObject, "locked");
			unit.unlockHint = Add<Text>(unit.locked, "unlockHint");
			return Wired(unit);
		}

		#endregion

		#region Head-up display

		private static HeadUpDisplayController BuildHeadUpDisplay(HeadUpDisplayController hud, GameController game, BattleController battle)
		{
			GameObject root = hud.gameObject;
			hud.main = Child(root, "Main");
			Add<ResourceBar>(hud.main, "ResourceBar");
			Part<Slider>(Add<RankBar>(hud.main, "RankBar"), "slider").maxValue = 100; // the rank's progress in percent
			Add<AvatarController>(hud.main, "Avatar");
			Add<NextlistToggler>(hud.main, "NextlistToggler");
			Add<PaymentOfferToggler>(hud.main, "PaymentOfferToggler");
			game.pvpButton = Add<Button>(hud.main, "PvpButton", active: false);
			game.groupWarCountdown = Add<GroupWarCountdown>(hud.main, "GroupWarCountdown", active: false).gameObject;
			game.groupWarStandings = Add<GroupWarStandings>(hud.main, "GroupWarStandings", active: false).gameObject;

			hud.buildingMenu = Add<BuildingMenu>(root, "BuildingMenu", active: false);
			hud.battlePlay = Child(root, "BattlePlay", active: false);
			hud.battleStart = Child(root, "BattleStart", active: false);
			hud.battleDefence = Child(root, "BattleDefence", active: false);
			// the battle screens show their view of the head-up display, with its booster strip, before they use it
			battle.battleStart.booster = Boosters(hud.battleStart, ATTACK_BOOSTERS);
			battle.battleDefense.booster = Boosters(hud.battleDefence, DEFENSE_BOOSTERS);
			hud.map = Child(root, "Map", active: false);
			hud.exitTown = Child(root, "ExitTown", active: false);
			Add<TownOwner>(hud.exitTown, "TownOwner");

			TransferWaresAni transfer = Add<TransferWaresAni>(root, "TransferWaresAni");
			transfer.gameObject.AddComponent<CanvasGroup>();
			return hud;
		}

		/// <summary>A booster strip: a button for each booster (named after its type), the strip behind them.</summary>
		private static BoosterController Boosters(GameObject screen, string[] boosters)
		{
			BoosterButtonController[] buttons = AddEach<BoosterButtonController>(Child(screen, "BoosterButtons"), boosters);
			BoosterController booster = Add<BoosterController>(screen, "Booster");
			booster.boosterButtons = buttons;
			return booster;
		}

		#endregion

		#region Chat overlay

		/// <summary>The chat overlay: its window (closed until toggled) holds the channel buttons, the channel's messages and the input.</summary>
		private static ChatOverlay BuildChatOverlay(ChatOverlay chat)
		{
			GameObject window = chat.chatWindow = Child(chat.gameObject, "ChatWindow");
			chat.globalButton = Add<Button>(window, "GlobalButton");
			chat.groupButton = Add<Button>(window, "GroupButton");
			chat.channelTitle = Add<Text>(window, "ChannelTitle");
			chat.messages = Add<Text>(window, "Messages");
			chat.input = Add<InputField>(window, "Input");
			chat.sendButton = Add<Button>(window, "SendButton");
			return chat;
		}

		#endregion
	}
}
