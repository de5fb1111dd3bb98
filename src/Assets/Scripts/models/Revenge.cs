/*
 * Describes a revenge battle: the opponent, their units and positions, wares and skin. Its battle
 * is found in the map's active battles under the fixed SECTOR_ID key.
 */
using System.Collections.Generic;

using drataVio.models;
using drataVio.models.profiles;
using drataVio.models.types;

namespace Assets.scripts.models
{
  public sealed class Revenge
  {
    public int battleID;
    public IUserProfileable opponent;
    public Dictionary<string, int> units;
    public Dictionary<string, int> positions;
    public Ware wares;
    public string skin;

    /// <summary>
    /// activeBattles is keyed by sector ID, so revenge battles share this one reserved key.
    /// </summary>
    public static readonly int SECTOR_ID = 501;

    public bool IsBattleActive()
    {
      return Models.map.activeBattles.ContainsKey(Revenge.SECTOR_ID);
    }

    public Map.ActiveBattle GetActiveBattle()
    {
      if (!this.IsBattleActive())
      {
        return null;
      }

      return Models.map.activeBattles[SECTOR_ID];
    }
  }
}
