/*
 * Holds the game's static configuration tables (buildings, units, achievements, quests, shop
 * items, positions, outposts and more), read from and written to a local data file named after the
 * app version. After deserialization, the OnDeserialized hook builds the ordered battle and
 * defense unit lists from the units table and registers a resource handler. When that handler
 * receives a ResourceHolder, it attaches sprites to buildings, units, ranks and shop items, then
 * signals a possible change on Constants, Town and User. Sprite members are marked JsonIgnore, so
 * they live only in memory and stay null until the handler has run. Nested classes describe single
 * table entries and compute titles, prices, durations and availability from localization, the
 * current user and server time.
 */
using System.Linq;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System;
using UnityEngine;
using Newtonsoft.Json;
using Assets.scripts.helper;
using drataVio.core;
using drataVio.factories;
using drataVio.i18n;
using drataVio.models.types;
using scene;
using App = drataVio.App;

namespace drataVio.models
{
  public sealed class Constants : ChangeEventSource<Constants>
  {
    /// <summary>
    /// The file name embeds the app version, so a version V reads and writes "constants-V.data" and
    /// Load asks only for that name.
    /// </summary>
    private static readonly string SERIALIZATION_FILE = string.Concat("constants-", App.APP_VERSION, ".data");
    /// <summary>
    /// Wildcard matching the constants file of any version; SaveOne receives it alongside the
    /// current version's name.
    /// </summary>
    private static readonly string ALL_SERIALIZATION_FILES = "constants*.data";
    /// <summary>
    /// Fixed order of the six battle unit types; OnDeserialized keeps this order for battleUnits,
    /// and entry i pairs with entry i of _defenseUnits.
    /// </summary>
    private static readonly string[] _battleUnits = (new string[] { "trooper", "engineer", "support", "assault", "recon", "specops" });
    private static readonly string[] _defenseUnits = (new string[] { "trooper2", "gunner", "support2", "assault2", "sniper", "response" });
    /// <summary>
    /// Maps each battle unit type to its defense counterpart; loadResources uses it to give a
    /// defense unit the same type icon as its battle unit.
    /// </summary>
    private static readonly Dictionary<string, string> _battleUnit2defenseUnit = new Dictionary<string, string> { { "trooper", "trooper2" }, { "engineer", "gunner" }, { "support", "support2" }, { "assault", "assault2" }, { "recon", "sniper" }, { "specops", "response" } };
    /// <summary>
    /// Exact inverse of the map above, so a type added to one map needs its mirror entry here.
    /// </summary>
    private static readonly Dictionary<string, string> _defenseUnit2battleUnit = new Dictionary<string, string> { { "trooper2", "trooper" }, { "gunner", "engineer" }, { "support2", "support" }, { "assault2", "assault" }, { "sniper", "recon" }, { "response", "specops" } };
    /// <summary>
    /// Slot name to the sprite of that slot's "empty" bike item; null until the resource handler
    /// has run, and only set when bikeItems was present.
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, Sprite> emptyBikeItems
    {
      get { return this._emptyBikeItems; }
    }

    /// <summary>
    /// Returns the shared static map itself, so a change made through this property is seen by
    /// every instance.
    /// </summary>
    [JsonIgnore]
    public Dictionary<string, string> battleUnit2defenseUnit
    {
      get { return Constants._battleUnit2defenseUnit; }
    }

    [JsonIgnore]
    public Dictionary<string, string> defenseUnit2battleUnit
    {
      get { return Constants._defenseUnit2battleUnit; }
    }

    /// <summary>
    /// Built in OnDeserialized in _battleUnits order and kept out of serialization.
    /// </summary>
    [JsonIgnore]
    public List<Constants.Unit> battleUnits { get; internal set; }

    /// <summary>
    /// Built in OnDeserialized in _defenseUnits order and kept out of serialization.
    /// </summary>
    [JsonIgnore]
    public List<Constants.Unit> defenseUnits { get; internal set; }

    /// <summary>
    /// The first three group member status sprites, set by the resource handler.
    /// </summary>
    [JsonIgnore]
    public List<Sprite> groupMemberStatusIcons { get; internal set; }

    /// <summary>
    /// Rank number to sprite; replaced with a new dictionary each time the resource handler runs.
    /// </summary>
    [JsonIgnore]
    public Dictionary<int, Sprite> rankIcons { get; internal set; }

    [JsonIgnore]
    public Dictionary<string, Sprite> effectIcons { get; internal set; }

    public Constants.Game game;
    /// <summary>
    /// Keyed by building type; loadResources indexes it with every key of the named building
    /// sprites, so each of those keys needs an entry here.
    /// </summary>
    public Dictionary<string, Constants.Building> buildings;
    /// <summary>
    /// Keyed by unit type; the icon loop in loadResources indexes it with each named icon key and
    /// with that key's defense counterpart.
    /// </summary>
    public Dictionary<string, Constants.Unit> units;
    public Dictionary<int, Constants.Achievement> achievements;
    public Dictionary<int, Constants.Quest> quests;
    public List<int> ranks;
    public Dictionary<string, Constants.SkinItem> skinItems;
    public Dictionary<string, Constants.BoosterItem> boosterItems;
    public Dictionary<string, Constants.PremiumItem> premiumItems;
    public Dictionary<string, Constants.DurationItem> durationItems;
    public List<Constants.UnitPosition> battlePositions;
    public List<Constants.UnitPosition> defensePositions;
    public Dictionary<string, Constants.TradeWare> tradeWares;
    public Dictionary<int, Constants.Outpost> outposts;
    public Dictionary<int, Constants.AvatarItem> avatarItems;
    public Dictionary<int, Constants.BikeItem> bikeItems;
    public Dictionary<int, Constants.TownDecoration> townDecorations;
    private Dictionary<string, Sprite> _emptyBikeItems;

    /// <summary>
    /// Returns the constants stored for this app version, or a fresh instance whose tables are all
    /// null when Load yields null. In the fresh case OnDeserialized never runs, so battleUnits,
    /// defenseUnits and the resource handler are not set up.
    /// </summary>
    public static Constants TryReadFromFile()
    {
      Constants constants = new FileSerializer<Constants>().Load(SERIALIZATION_FILE);
      if (constants == null)
      {
        return new Constants();
      }

      Debug.Log("loaded constants at version " + constants.version);
      return constants;
    }

    /// <summary>
    /// Writes this instance under the current version's file name.
    /// </summary>
    public void SaveToFile()
    {
      new FileSerializer<Constants>().SaveOne(SERIALIZATION_FILE, ALL_SERIALIZATION_FILES, this);
    }

    /// <summary>
    /// Throws KeyNotFoundException for a rank without a sprite, and fails while rankIcons is still
    /// null before the resource handler has run.
    /// </summary>
    public Sprite GetRankSprite(int rank)
    {
      return this.rankIcons[rank];
    }

    /// <summary>
    /// Returns the sprite attached by loadResources: null if none was assigned for the type, and
    /// KeyNotFoundException if the type is unknown.
    /// </summary>
    public Sprite GetUnitIconSprite(string type)
    {
      return this.units[type].typeIcon;
    }

    /// <summary>
    /// Runs after deserialization. The join walks the fixed type order against units.Values, so
    /// battleUnits follows _battleUnits order, types missing from units are dropped, and a type
    /// matched by several units appears once per match.
    /// </summary>
    [OnDeserialized]
    private void OnDeserialized(StreamingContext ctx)
    {
      this.battleUnits = (from type in Constants._battleUnits
                          join u in this.units.Values on type equals u.type
                          select u).ToList();

      this.defenseUnits = (from type in Constants._defenseUnits
                           join u in this.units.Values on type equals u.type
                           select u).ToList();

      // Registering here means a deserialized instance gets its sprites without a separate call.
      this.loadResources();
    }

    /// <summary>
    /// Registers a handler on ResourceHolder.LoadResourceEvent that copies sprites from the holder
    /// into these tables, and each call adds one more handler. The handler expects units,
    /// buildings, boosterItems, premiumItems and skinItems to be non-null, while durationItems and
    /// bikeItems may be null.
    /// </summary>
    public void loadResources()
    {
      ResourceHolder.LoadResourceEvent += (ResourceHolder resources) =>
      {
        // Each named unit icon key must be a battle unit type present in units and in the
        // battle-to-defense map. The same sprite goes to the counterpart, so "recon" also sets the
        // icon of "sniper".
        foreach (KeyValuePair<string, Sprite> item in resources.unitIconsNamed)
        {
          this.units[item.Key].typeIcon = item.Value;
          this.units[Constants._battleUnit2defenseUnit[item.Key]].typeIcon = item.Value;
        }

        // Every named building sprite becomes that building's image; effect icons are chosen only
        // when the building has a resource.
        foreach (KeyValuePair<string, Sprite> item in resources.buildingsNamed)
        {
          this.buildings[item.Key].image = item.Value;

          var resource = this.buildings[item.Key].resource;
          if (string.IsNullOrEmpty(resource)) continue;

          // A production building with resource "X" shows sprites "X" and "XDepot", and a storage
          // building shows only "XDepot". Any name missing from resourcesNamed makes the indexer
          // throw.
          if (this.buildings[item.Key].clazz == "production")
          {
            this.buildings[item.Key].primaryEffectIcon = resources.resourcesNamed[resource];
            this.buildings[item.Key].secondaryEffectIcon = resources.resourcesNamed[resource + "Depot"];
          }

          else if (this.buildings[item.Key].clazz == "storage")
          {
            this.buildings[item.Key].primaryEffectIcon = resources.resourcesNamed[resource + "Depot"];
          }

          else if (resources.resourcesNamed.ContainsKey(item.Key))
          {
            // A building of any other class that has a resource uses a sprite named after its own
            // key, and only when such a sprite exists.
            this.buildings[item.Key].primaryEffectIcon = resources.resourcesNamed[item.Key];
          }
        }

        foreach (KeyValuePair<string, Sprite> item in resources.buildingIconsNamed)
        {
          this.buildings[item.Key].iconTransparent = item.Value;
        }

        // A new dictionary replaces the previous one on every run, so rank sprites never pile up
        // across runs.
        this.rankIcons = new Dictionary<int, Sprite>(resources.ranks.Length);
        foreach (KeyValuePair<int, Sprite> item in resources.ranksNamed)
        {
          this.rankIcons.Add(item.Key, item.Value);
        }

        foreach (KeyValuePair<string, Sprite> item in resources.unitIconsNamed)
        {
          this.units[item.Key].typeIcon = item.Value;
        }

        foreach (KeyValuePair<string, Sprite> item in resources.boosterIconsNamed)
        {
          // Every named booster sprite needs a matching entry in boosterItems, or the indexer
          // throws.
          this.boosterItems[item.Key].icon = item.Value;
        }

        // Takes the first three status sprites in order, so groupMemberStatus needs at least three
        // entries.
        this.groupMemberStatusIcons = new List<Sprite>
        {
          resources.groupMemberStatus[0],
          resources.groupMemberStatus[1],
          resources.groupMemberStatus[2]
        };

        // Only premium items with a sprite of the same type get an icon; the others keep whatever
        // icon they had.
        foreach (Constants.PremiumItem item in this.premiumItems.Values)
        {
          if (!resources.premiumIconsNamed.ContainsKey(item.type)) { continue; }
          Sprite sprite;
          if (resources.premiumIconsNamed.TryGetValue(item.type, out sprite))
          {
            item.icon = sprite;
          }
        }

        // Unlike premiumItems and skinItems, durationItems is null-checked before use.
        if (this.durationItems != null)
        {
          foreach (Constants.DurationItem item in this.durationItems.Values)
          {
            if (!resources.durationIconsNamed.ContainsKey(item.type)) { continue; }
            Sprite sprite;
            if (resources.durationIconsNamed.TryGetValue(item.type, out sprite))
            {
              item.icon = sprite;
            }
          }
        }

        foreach (Constants.SkinItem item in this.skinItems.Values)
        {
          // Items without a skin image are skipped entirely, so their icon lookup is skipped too.
          if (!resources.skinImagesNamed.ContainsKey(item.type)) { continue; }
          Sprite sprite;
          if (resources.skinImagesNamed.TryGetValue(item.type, out sprite))
          {
            item.image = sprite;
          }
          // icon can be null
          if (resources.skinIconsNamed.TryGetValue(item.type, out sprite))
          {
            item.icon = sprite;
          }
        }

        if (this.bikeItems != null)
        {
          // Maps slot to the sprite of the item whose quality is "empty". For example, an empty
          // item with id 7 and slot "frame" yields {"frame": bikeItemsNamed[7]}. ToDictionary
          // throws if two empty items share a slot, and bikeItemsNamed must hold each empty item's
          // id.
          this._emptyBikeItems = this.bikeItems.Values
            .Where((v) => v.quality == "empty")
            .ToDictionary(v => v.slot, v => resources.bikeItemsNamed[v.id]);
        }

        // Runs last, so listeners reacting to these notifications see every sprite already
        // attached.
        Constants.MaybeFireChanged(null, this, null);
        Town.MaybeFireChanged(null, Models.town, null);
        User.MaybeFireChanged(null, Models.user, null);
      };
    }

    /// <summary>
    /// Global game settings from the data file, plus a fixed link table and a platform store lookup
    /// defined in code.
    /// </summary>
    [Serializable]
    public sealed class Game
    {
      /// <summary>
      /// Fixed link table keyed by site name; OpenExternalSite reads only from here.
      /// </summary>
      private static readonly Dictionary<string, string> _externalLinks = new Dictionary<string, string>
      {
        { "facebook", "https://www.facebook.com/examplegame" },
        { "gamePage", "http://www.game.example" },
        { "help", "http://help.game.example" },
        { "twitter", "https://twitter.com/examplestudio" },
        { "youtube", "https://www.youtube.com/channel/example-channel" }
      };
      public int gameID = 211;
      public int sectorChangeCoins;
      public int duelChangeCoins;
      public int nextJobCoins;
      public int hofGroupsCoinsFirst;
      public int hofGroupsCoinsSecond;
      public int hofGroupsCoinsThird;
      public int hofUsersCoinsFirst;
      public int hofUsersCoinsSecond;
      public int hofUsersCoinsThird;
      public int videoCoins;
      /// <summary>
      /// In seconds: GroupWar.dtEnd adds it to dtStart with TimeSpan.FromSeconds.
      /// </summary>
      public int groupWarMaxDuration;
      public int groupWarMaxPoints;
      public int groupWarTickSeconds;
      public int revengeSeconds;
      public int resetAllTrainingCoins;
      public int resetUnitTrainingCoins;
      public int maxSkillPower;
      public int maxSkillHealth;
      public int maxSkillMedEvac;
      public string androidAppStore;
      public string iosAppStore;
      public string wpAppStore;

      [JsonIgnore]
      public string storeUrl
      {
        get
        {
          // Android gets androidAppStore; every other platform, iPhone included, falls through to
          // iosAppStore.
          switch (Application.platform)
          {
            case RuntimePlatform.Android:
              return androidAppStore;
            case RuntimePlatform.IPhonePlayer:
            default:
              return iosAppStore;
          }
        }
      }

      /// <summary>
      /// Opens the link registered under a known key; an unknown key does nothing.
      /// </summary>
      public void OpenExternalSite(string type)
      {
        if (_externalLinks.ContainsKey(type))
        {
          Application.OpenURL(_externalLinks[type]);
        }
      }
    }

    /// <summary>
    /// One building type's static data plus the sprites set by loadResources. A building whose
    /// resource is empty gets no effect icons.
    /// </summary>
    [Serializable]
    public sealed class Building
    {
      public string type;
      public int maxLevel;
      public string clazz = string.Empty;
      public string resource = string.Empty;

      [JsonIgnore]
      public Sprite icon { get; internal set; }

      [JsonIgnore]
      public Sprite iconTransparent { get; internal set; }

      [JsonIgnore]
      public Sprite image;

      [JsonIgnore]
      public Sprite primaryEffectIcon { get; internal set; }

      [JsonIgnore]
      public Sprite secondaryEffectIcon { get; internal set; }
    }

    /// <summary>
    /// Static stats for one unit type. loadResources gives a battle unit and its defense
    /// counterpart the same typeIcon.
    /// </summary>
    [Serializable]
    public sealed class Unit
    {
      public string type;
      public string clazz;
      public int mainLevel;
      public int duration;
      public int health;
      public Ware costs;
      public Dictionary<string, int> power;

      [JsonIgnore]
      public Sprite typeIcon { get; internal set; }

      [JsonIgnore]
      public Sprite image { get; internal set; }

      /// <summary>
      /// Registers a handler that, on receiving a ResourceHolder, passes the sprite from unitsNamed
      /// for this type to the callback. The callback is not called when no sprite matches.
      /// </summary>
      public void GetSkinnedImage(Constants.SkinItem skin, ResourceHolder.SpriteHelperDelegate spriteHelperDelegate)
      {
        ResourceHolder.LoadResourceEvent += (ResourceHolder resources) =>
        {
          Sprite sprite;
          if (resources.unitsNamed.TryGetValue(this.type, out sprite))
          {
            spriteHelperDelegate(sprite);
          }
        };
      }

      /// <summary>
      /// Compares against the level of the town's "main" building, so Models.town must hold that
      /// building or the lookup throws.
      /// </summary>
      public bool IsUnlocked()
      {
        return Models.town.buildings["main"].level >= this.mainLevel;
      }

      public string GetTitle()
      {
        return Models.i18n.Get(String.Format("units_{0}_name", this.type));
      }

      /// <summary>
      /// Owning the premium "timeUnits" scales the base duration by 1 + effect/100. For example,
      /// duration 600 with effect -20 gives 600 × 0.8 = 480; without the item the base 600 is
      /// returned.
      /// </summary>
      public double GetDuration()
      {
        bool premiumTimeDecrease = Models.user.premiumItems.ContainsKey("timeUnits");
        return premiumTimeDecrease ? this.duration * (1 + 0.01 * Models.con.premiumItems["timeUnits"].effects["time.units"])
          : this.duration;
      }
    }

    [Serializable]
    public sealed class Achievement
    {
      public int acvID;
      public string clazz;
      public string category;
      public string type;
      public string subtype;
      public List<int> stages;
      public List<int> scores;
      public List<int> coinRewards;

      /// <summary>
      /// Key is built from clazz, category, type and subtype, each separated by underscores.
      /// </summary>
      public string GetTitle()
      {
        return Models.i18n.Get(String.Format("acv_{0}_{1}_{2}_{3}_title", this.clazz, this.category, this.type, this.subtype));
      }

      public string GetDescription(int stage)
      {
        // Clamps stage to 1..stages.Count. With stages [10, 100, 1000], stage 0 becomes 1 and
        // stage 5 becomes 3, giving stageNum "1,000" under a culture that uses comma separators.
        if (stage <= 1) stage = 1;
        if (stage >= this.stages.Count) stage = this.stages.Count;

        string key = String.Format("acv_{0}_{1}_{2}_{3}_{4}_text", this.clazz, this.category, this.type, this.subtype, stage);
        string stageNum = this.stages[stage - 1].ToString("N0");

        // A stage-specific text wins. Otherwise the shared text is used, with the same
        // &&stageNum&& substitution.
        string text = Models.i18n.TryGet(key, new object[] { "stageNum", stageNum });
        if (text != null) return text;

        key = String.Format("acv_{0}_{1}_{2}_{3}_text", this.clazz, this.category, this.type, this.subtype);
        return Models.i18n.Get(key, new object[] { "stageNum", stageNum });
      }

      /// <summary>
      /// A single reward applies to every stage; otherwise the list is indexed directly by stage.
      /// </summary>
      public int GetReward(int stage)
      {
        return (coinRewards.Count == 1) ? coinRewards[0] : coinRewards[stage];
      }

      /// <summary>
      /// A single score applies to every stage; otherwise the list is indexed directly by stage.
      /// </summary>
      public int GetScore(int stage)
      {
        return (scores.Count == 1) ? scores[0] : scores[stage];
      }

      /// <summary>
      /// Uses the singular points text only when the score is exactly 1.
      /// </summary>
      public string GetScoreText(int stage)
      {
        int score = (scores.Count == 1) ? scores[0] : scores[stage];
        return string.Format("{0} {1}", score, (score == 1) ? Models.i18n.Get("acv.points.sg") : Models.i18n.Get("acv.points.pl"));
      }

      /// <summary>
      /// On receiving a ResourceHolder, passes the sprite keyed by acvID to the callback; nothing
      /// is called when none matches.
      /// </summary>
      public void GetIcon(ResourceHolder.SpriteHelperDelegate spriteHelperDelegate)
      {
        ResourceHolder.LoadResourceEvent += (ResourceHolder resources) =>
        {
          Sprite sprite;
          if (resources.achievementsNamed.TryGetValue(acvID, out sprite))
          {
            spriteHelperDelegate(sprite);
          }
        };
      }

      /// <summary>
      /// Returns null when the user has no progress entry for this achievement.
      /// </summary>
      public User.UserAchievement GetUserAchievement()
      {
        User.UserAchievement ua;
        Models.user.achievements.TryGetValue(this.acvID, out ua);
        return ua;
      }
    }

    [Serializable]
    public sealed class Quest
    {
      public int questID;
      public int acvID;
      public bool isDaily;
      /// <summary>
      /// Defaults to true, so titles carry a level suffix unless the data says otherwise.
      /// </summary>
      public bool isLevel = true;
      public Dictionary<int, float> awards = new Dictionary<int, float>();

      /// <summary>
      /// With isLevel set and level 3, the translated title gains " (3)".
      /// </summary>
      public string GetTitle(int level)
      {
        string title = Models.i18n.Get(String.Format("quest.{0}.title", this.questID));
        if (isLevel) title += String.Format(" ({0})", level);
        return title;
      }

      /// <summary>
      /// Substitutes the required amount for the &amp;&amp;value&amp;&amp; placeholder.
      /// </summary>
      public string GetDescription(int required)
      {
        return Models.i18n.Get(String.Format("quest.{0}.description", this.questID), new object[] { "value", required });
      }

      /// <summary>
      /// Only quests with acvID 0 read a reward from awards, and any other quest returns 0. A level
      /// without an awards entry throws KeyNotFoundException.
      /// </summary>
      public float GetReward(int level)
      {
        var reward = 0f;
        if (this.acvID == 0)
        {
          reward = this.awards[level];
        }
        return reward;
      }

      /// <summary>
      /// Passes the sprite keyed by questID to the callback once a ResourceHolder arrives, if one
      /// matches.
      /// </summary>
      public void GetIcon(ResourceHolder.SpriteHelperDelegate spriteHelperDelegate)
      {
        ResourceHolder.LoadResourceEvent += (ResourceHolder resources) =>
        {
          Sprite sprite;
          if (resources.questsNamed.TryGetValue(this.questID, out sprite))
          {
            spriteHelperDelegate(sprite);
          }
        };
      }
    }

    /// <summary>
    /// Priced shop item with effect values; loadResources sets image and icon, and icon may stay
    /// null.
    /// </summary>
    public sealed class SkinItem
    {
      public string type;
      public int coin;
      public Dictionary<string, double> effects;
      public int sort;

      [JsonIgnore]
      public Dictionary<string, Sprite> effectIcons { get; internal set; }

      [JsonIgnore]
      public Sprite image { get; internal set; }

      [JsonIgnore]
      public Sprite icon { get; internal set; }
    }

    public sealed class BoosterItem
    {
      public string type;
      public int charges;
      public int coin;
      public Dictionary<string, double> effects;

      /// <summary>
      /// Looked up on every read, so a missing key yields "#booster_&lt;type&gt;_title".
      /// </summary>
      [JsonIgnore]
      public string title { get { return Models.i18n.Get("booster_" + this.type + "_title"); } }

      [JsonIgnore]
      public string description { get { return Models.i18n.Get("booster_" + this.type + "_description"); } }

      [JsonIgnore]
      public Sprite icon { get; internal set; }
    }

    /// <summary>
    /// Unit.GetDuration reads effects["time.units"] from the entry of type "timeUnits".
    /// </summary>
    public sealed class PremiumItem
    {
      public string type;
      public int coin;
      public Dictionary<string, double> effects;

      [JsonIgnore]
      public Sprite icon { get; internal set; }
    }

    public sealed class DurationItem
    {
      public string type;
      public int duration;
      public int coin;

      [JsonIgnore]
      public Sprite icon { get; internal set; }
    }

    public sealed class UnitPosition
    {
      public int position;
      public double effectValue;
    }

    public sealed class TradeWare
    {
      public int risk;
      public int revenue;
      public double average;
    }

    public class Outpost
    {
      public int outpostID;
      public string name;
      public int duration;
      public int speed;
    }

    public class AvatarItem
    {
      public int id;
      public string sex;
      public string slot;
      public int slotID;
      public string name;
      public int price;
      public System.DateTime? dtStart;
      public System.DateTime? dtEnd;

      /// <summary>
      /// Compares ids only. As an overload, it leaves object.Equals and GetHashCode unchanged.
      /// </summary>
      public bool Equals(AvatarItem item)
      {
        return this.id == item.id;
      }

      /// <summary>
      /// Formats as sex.slot.slotID.
      /// </summary>
      public override string ToString()
      {
        return this.sex + "." + this.slot + "." + this.slotID;
      }

      /// <summary>
      /// Each time bound is optional and inclusive against server time: no dtStart means already on
      /// sale, and no dtEnd means never expiring.
      /// </summary>
      public bool IsBuyable()
      {
        return (!dtStart.HasValue || dtStart.Value <= App.ServerNow) && (!dtEnd.HasValue || dtEnd.Value >= App.ServerNow);
      }

      /// <summary>
      /// Owned items cost 0. For shirt and hair, the price applies only once the user already owns
      /// more than two items of that slot. Owning two shirts makes the next one free; owning three
      /// makes it cost price. Every owned id must exist in Models.con.avatarItems or the lookup
      /// throws.
      /// </summary>
      public int GetUserPrice()
      {
        if (Models.user.avatarItems.ContainsKey(id))
        {
          return 0;
        }

        if (slot == "shirt" || slot == "hair")
        {
          var iNumberOfItems = 0;
          foreach (var avatarItemsId in Models.user.avatarItems.Keys)
          {
            iNumberOfItems += Models.con.avatarItems[avatarItemsId].slot == slot ? 1 : 0;
            // Stops counting as soon as a third matching item is found.
            if (iNumberOfItems > 2)
            {
              return price;
            }
          }

          return 0;
        }
        return price;
      }
    }

    public class BikeItem
    {
      public int id;
      public string slot;
      /// <summary>
      /// Items whose quality is "empty" feed emptyBikeItems in loadResources.
      /// </summary>
      public string quality = "normal";
      public int slotID;
      public int price;
      public System.DateTime? dtStart;
      public System.DateTime? dtEnd;
      public bool enabled = true;

      public bool Equals(BikeItem item)
      {
        return this.id == item.id;
      }

      public override string ToString()
      {
        return this.slot + "." + this.quality + "." + this.slotID;
      }

      /// <summary>
      /// Same time window as avatar items, but also requires enabled, which defaults to true.
      /// </summary>
      public bool IsBuyable()
      {
        return enabled && (!dtStart.HasValue || dtStart.Value <= App.ServerNow) && (!dtEnd.HasValue || dtEnd.Value >= App.ServerNow);
      }

      /// <summary>
      /// Bikes have no slot-based free items: an unowned bike always costs price.
      /// </summary>
      public int GetUserPrice()
      {
        if (Models.user.bikeItems.ContainsKey(id))
        {
          return 0;
        }
        return price;
      }
    }

    public class TownDecoration
    {
      public int id;
      public int position;
      public string currency;
      public int price;

      public string GetName()
      {
        return Models.i18n.Get(string.Format("townDecoration_{0}_name", this.id));
      }
    }

  }
}
