/*
 * Describes a duel setup: opponent, units, positions, wares and skin. Its battle state is looked
 * up among the map's active battles under the fixed sector key 500, which every duel shares.
 */
using System.Collections.Generic;
using drataVio.models;
using drataVio.models.profiles;
using drataVio.models.types;

namespace Assets.scripts.models
{
  public sealed class Duel
  {
    public static readonly int SECTOR_ID = 500;

    public IUserProfileable opponent;
    public Dictionary<string, int> units;
    public Dictionary<string, int> positions;
    public Ware wares;
    public string skin;

    public bool IsBattleActive()
    {
      return Models.map.activeBattles.ContainsKey(SECTOR_ID);
    }

    public Map.ActiveBattle GetActiveBattle()
    {
      if (!IsBattleActive())
      {
        return null;
      }
      return Models.map.activeBattles[SECTOR_ID];
    }
  }
}
