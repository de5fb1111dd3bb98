/*
 * Models the player's group: profile data, members, applicants, the user's rights, and any
 * group-war registration or running war. The Rights flags decide which actions the current user
 * may take, and together with the member count they gate group-war registration. GroupWar derives
 * its end time from the game constants and treats a fixed range of ids as its sectors. Those
 * sectors read battle state from the shared map model.
 */
using drataVio.models.profiles;
using drataVio.models.types;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace drataVio.models
{
  public class Group : ChangeEventSource<Group>, IGroupProfile, IGroupProfileable, IProfile
  {
    /// <summary>
    /// Size and name/tag length bounds published for other code; nothing in this class enforces
    /// them.
    /// </summary>
    public static readonly int MAX_MEMBERS = 20;
    public static readonly int NAME_MIN_LENGTH = 3;
    public static readonly int NAME_MAX_LENGTH = 32;
    public static readonly int TAG_MIN_LENGTH = 2;
    public static readonly int TAG_MAX_LENGTH = 4;

    public int level;
    public int numUnreadMessages;
    public List<Applicant> applicants;
    public int numUnreadApplications;
    public GroupWarRegistration groupWarRegistration;
    public GroupWar groupWar;
    /// <summary>
    /// Bit set of the current user's Rights, read by HasUserRight.
    /// </summary>
    public Rights userRights;

    public void Accept(IProfileView view)
    {
      view.Visit(this);
    }

    public int groupID { get; set; }

    public string image { get; set; }

    public string name { get; set; }

    public string tag { get; set; }

    public string bossName { get; set; }

    public int numMembers { get; set; }

    public int rankPoints { get; set; }

    public Dictionary<int, Member> members { get; set; }

    public string profileText { get; set; }

    public string motd { get; set; }

    public bool applying { get; set; }

    public bool searching { get; set; }

    public List<Achievement> achievements { get; set; }

    public int groupWarsTotal { get; set; }

    public int groupWarsWon { get; set; }

    /// <summary>
    /// True only if every bit of right is set. userRights 3 (WRITE_MAIL|QUEUE_WAR) passes QUEUE_WAR
    /// but fails QUEUE_WAR|EDIT_GROUP (6), since 3 &amp; 6 is 2. NONE always passes.
    /// </summary>
    public bool HasUserRight(Rights right)
    {
      return (this.userRights & right) == right;
    }

    /// <summary>
    /// Needs at least GroupWar.MIN_MEMBERS (3) members plus QUEUE_WAR, whereas unregistering needs
    /// only the right.
    /// </summary>
    public bool CanRegisterForGroupWar()
    {
      return this.numMembers >= GroupWar.MIN_MEMBERS && this.HasUserRight(Rights.QUEUE_WAR);
    }

    public bool CanUnregisterFromGroupWar()
    {
      return this.HasUserRight(Rights.QUEUE_WAR);
    }

    public class MemberStats
    {
      public DateTime? lastOnline;
      public int numWars;
      public int numSectors;
      public int numBest;
      public int numDangerous;
      public int numActive;
      public int offensiveUnits;
      public int defensiveUnits;
    }

    public class Member : UserProfile
    {
      public bool online;
      public bool applicant;
      public DateTime? dtJoin;
      public MemberStats stats;

      /// <summary>
      /// Rank 1 is the boss and rank 2 the vice; any other rank is neither.
      /// </summary>
      public bool boss
      {
        get { return this.groupRank == 1; }
      }

      public bool vice
      {
        get { return this.groupRank == 2; }
      }
    }

    public sealed class Applicant : UserProfile
    {
      public string message;
    }

    /// <summary>
    /// Powers of two, so rights combine by bitwise OR.
    /// </summary>
    [Flags]
    public enum Rights
    {
      NONE = 0,
      WRITE_MAIL = 1,
      QUEUE_WAR = 2,
      EDIT_GROUP = 4,
      EDIT_MEMBER = 8,
      DELETE_GROUP = 16
    }

    public class GroupWarRegistration
    {
      public IUserProfile member;
      public DateTime dt;
    }

    public class GroupWar
    {
      public static readonly int MIN_SECTOR_ID = 200;
      public static readonly int MAX_SECTOR_ID = 209;
      public static readonly int MIN_MEMBERS = 3;

      public int warID;
      public DateTime dtStart;
      /// <summary>
      /// Computed from dtStart plus groupWarMaxDuration seconds and not serialized. With 7200, for
      /// example, the war ends two hours after it starts. The setter discards any value.
      /// </summary>
      [JsonIgnore]
      public DateTime dtEnd
      {
        get { return this.dtStart + TimeSpan.FromSeconds(Models.con.game.groupWarMaxDuration); }
        private set { }
      }
      public IGroupProfile opponent; 
      public int points;
      public int opponentPoints;
      public Sector[] sectors;

      /// <summary>
      /// Inclusive range, so sectors 200 through 209 are the ten group-war sectors.
      /// </summary>
      public static bool IsGroupWarSector(int sectorID)
      {
        return MIN_SECTOR_ID <= sectorID && sectorID <= MAX_SECTOR_ID;
      }


      public class Sector
      {
        public int sectorID;
        public IProfile owner;
        public string skin;
        public int points;
        public Dictionary<string, int> units;
        public Dictionary<string, int> positions;
        public DateTime? dtBattleEnd;
        public DateTime dtConquer;

        /// <summary>
        /// Active only when an end time is set, that time is still ahead of server time, and the
        /// map lists a battle for this sector.
        /// </summary>
        public bool IsBattleActive()
        {
          return this.dtBattleEnd.HasValue && this.dtBattleEnd.Value > App.ServerNow && Models.map.activeBattles.ContainsKey(sectorID);
        }

        /// <summary>
        /// Returns null whenever IsBattleActive is false, so an expired end time hides a battle
        /// still listed in the map.
        /// </summary>
        public Map.ActiveBattle GetActiveBattle()
        {
          if (!this.IsBattleActive())
          {
            return null;
          }
          return Models.map.activeBattles[this.sectorID];
        }
      }
    }
  }
}
