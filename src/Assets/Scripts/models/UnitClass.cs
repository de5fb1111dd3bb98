/*
 * Pairs each of the two unit categories, battle and defense, with its name, queue class, title key
 * and configured unit list. The count methods combine the town's current units, recruitable slots
 * and queued jobs. The static instances read Models.con when the class initializes, so the
 * constants must be loaded before first use.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using drataVio.models;

namespace drataVio.models {

  public sealed class UnitClass {

	public static readonly UnitClass BATTLE  = new UnitClass("battle",  "unitBattle",  "title.offense", Models.con.battleUnits);
	public static readonly UnitClass DEFENSE = new UnitClass("defense", "unitDefense", "title.defense", Models.con.defenseUnits);

	private readonly string _name;
	private readonly string _nextClass;
	private readonly string _titleID;
	private readonly List<Constants.Unit> _units;

	private UnitClass(string name, string nextClass, string titleID, List<Constants.Unit> units) {
	  this._name      = name;
	  this._nextClass = nextClass;
	  this._titleID   = titleID;
	  this._units     = units;
	}

	public override string ToString() {
	  return this._name;
	}

	public string GetTitle() {
	  return Models.i18n.Get(this._titleID);
	}

	public List<Constants.Unit> GetUnits() {
	  return this._units;
	}

	public Constants.Unit GetFirstUnit() {
	  return this._units[0];
	}

	public int GetRecruitableUnitCount() {
	  return Models.town.recruitableUnits[this._name];
	}

	public int GetUnitCount() {
	  // Builds on Town.GetUnits, which already subtracts unfinished queued units, then keeps the
	  // types whose configured class matches this name.
	  return Models.town.GetUnits().Where(e => Models.con.units[e.Key].clazz == this._name).Sum(e => e.Value);
	}

	public int GetNextUnitCount() {
	  return Models.town.next.Values.Where(n => n.clazz == this._nextClass).Sum(n => n.GetNumLeft());
	}

	public int GetMaxUnitCount() {
	  // Current plus recruitable plus still-queued units; for example, 5 + 3 + 2 gives 10.
	  return GetUnitCount() + GetRecruitableUnitCount() + GetNextUnitCount();
	}

	public Town.NextEntry GetNext() {
	  return Models.town.GetNext(this._nextClass);
	}

	public static UnitClass FromString(string name) {
	  switch (name) {
		case "battle":  return BATTLE;
		case "defense": return DEFENSE;
		default:        throw new ArgumentException("name = " + name);
	  }
	}

	/// <summary>
	/// Maps the producing building to its unit class: barracks trains battle units and defense
	/// trains defense units.
	/// </summary>
	public static UnitClass FromBuildingType(string name) {
	  switch (name) {
		case "barracks": return BATTLE;
		case "defense":  return DEFENSE;
		default:         throw new ArgumentException("name = " + name);
	  }
	}
  }
}
