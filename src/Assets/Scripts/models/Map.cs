/*
 * Holds the world map state: the sector list, transports keyed by outpost type, and active battles
 * keyed by sector ID. The outpost members work together: GetNextOutpostID finds the next
 * configured outpost above those already assigned, and hasUnassignedOutpost and GetFirstOutpostTag
 * build on it. Sector and Revenge read activeBattles through the static Models.map rather than a
 * passed-in Map, so that instance must already be populated before they are queried.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.Assertions;

using drataVio.core;
using drataVio.models;

using drataVio.models.types;

namespace drataVio.models {
public sealed class Map : ChangeEventSource<Map> {

  /// <summary>
  /// Scales sector loot. For example, a first-unit money cost of 100 and 7 units in the sector give
  /// RoundToInt(100 * 7 * 0.5) = 350.
  /// </summary>
  private const float LOOT_FACTOR = 0.5f;
  private const int  SWITCH_MIN_UNITS = 15;

  public List<Sector> sectors = null;
  public Dictionary<string, Transport> transports = new Dictionary<string, Transport>();
  public Dictionary<int, ActiveBattle> activeBattles = null;

  public const int ITERATIONS_PER_MAP = 29;

  /// <summary>
  /// GetNextOutpostID returns 0 when no configured outpost remains, so this is false then;
  /// otherwise it is true only once the user's iteration exceeds that outpost's ID.
  /// </summary>
  public bool hasUnassignedOutpost {
    get {
      int nextOutpostID = GetNextOutpostID();

      return nextOutpostID > 0 && Models.user.iteration > nextOutpostID;
    }
  }

  public bool isOutpostUnlocked(string outpostType) {
    return transports.ContainsKey(outpostType);
  }

  /// <summary>
  /// Looks for the transport bound to the smallest configured outpost ID and falls back to the cig
  /// tag if no transport matches.
  /// </summary>
  public string GetFirstOutpostTag() {
    int ownOutpostID = Models.con.outposts.Keys.Min();

    foreach (Transport transport in transports.Values) {
      if (transport.outpostID == ownOutpostID) {
        return "outpost." + transport.wareType;
      }
    }

    return "outpost.cig";
  }

  public Ware GetSectorLoot(int sectorID) {
    Sector sector = sectors[sectorID];
    // All Buildings drop the same amount of Money as the first units costs.
    Constants.Unit unit = Models.con.battleUnits[0];

    // Counts every unit in the sector regardless of type; only the money part of the returned Ware
    // is non-zero.
    int units = sector.units.Sum(u => u.Value);

    return new Ware(
      Mathf.RoundToInt(unit.costs.money * units * LOOT_FACTOR),
      0,
      0,
      0,
      0
    );
  }

  public DateTime? GetNextDtLiberation() {
    // The generic LINQ Min skips null dates, so this yields the earliest liberation among
    // liberated sectors, or null if there are none.
    return sectors.Min(sector => sector.dtLiberation);
  }

  public string GetRegionName(int region) {
    return Models.i18n.Get("map.region." + region);
  }

  /// <summary>
  /// Takes the highest outpost ID already bound to a transport (0 if none), then the smallest
  /// configured ID above it. Transports on outposts 1 and 3 with configured outposts 1 to 5 give 4,
  /// and DefaultIfEmpty turns "none left" into 0.
  /// </summary>
  public int GetNextOutpostID() {
    int assigned = 0;

    if (transports.Count > 0) {
      assigned = transports.Max(x => x.Value.outpostID);
    }

    return Models.con.outposts.Where(x => x.Value.outpostID > assigned).Select(x => x.Value.outpostID).DefaultIfEmpty().Min();
  }

  public sealed class ActiveBattle {
    public int sectorID;
    public int battleID;
    public DateTime dtEnd;
  }

  public sealed class Transport {
    public int outpostID = 0;
    public bool hasUnreadTransports = false;
    public string wareType = null;
    public string status = null;
    public DateTime? dtStart = null;
    public DateTime? dtEnd = null;
    public int amount = 0;

    public bool IsLoading() {
      return status == "loading";
    }

    public bool IsUnloading() {
      return status == "unloading";
    }

    public bool IsActive() {
      return status == "active";
    }

    public bool IsReturn() {
      return status == "return";
    }

    /// <summary>
    /// Both the outbound "active" and the "return" states count as moving.
    /// </summary>
    public bool IsMoving() {
      return status == "active" || status == "return";
    }
  }

  public sealed class Sector {
    public int sectorID;
    public Dictionary<string, int> units = null;
    public Dictionary<string, int> positions = null;
    public DateTime? dtLiberation = null;

    public bool IsBattleActive() {
      return Models.map.activeBattles.ContainsKey(this.sectorID);
    }

    public bool IsLiberated() {
      return this.dtLiberation != null;
    }

    public ActiveBattle GetActiveBattle() {
      ActiveBattle ab;
      return (Models.map.activeBattles.TryGetValue(this.sectorID, out ab) ? ab : null);
    }

    /// <summary>
    /// Uses the same total as the loot calculation: 15 or more units allow a switch, while 14 do
    /// not.
    /// </summary>
    public bool MaySwitchOpponent() {
      int totalUnits = this.units.Sum(u => u.Value);
      return totalUnits >= SWITCH_MIN_UNITS;
    }
  }
}
}
