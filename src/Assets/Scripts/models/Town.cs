/*
 * Holds a town's state: wares, storage limits, buildings, units, the queue of pending jobs in
 * next, and per-unit training. Most helpers combine this data with the Models singletons, such as
 * constants, user premium items and localization. Building.GetNext and trainingPointsTotal read
 * Models.town rather than their own instance. Queued entries affect unit counts, upgrade
 * eligibility and job coins.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

using drataVio.core;
using drataVio.models;

using drataVio.models.types;

namespace drataVio.models {
	public sealed class Town : ChangeEventSource<Town> {


		public int townID;
		public Ware wares = null;
		public Ware maxWares = null;
		public Dictionary<string, Building> buildings = null;
		public Dictionary<string, int> units = null;
		public Dictionary<int, NextEntry> next = null;

		public Dictionary<string, int>                   defensePositions = null;
		public List<string>                              defenseBoosters  = null;
		public Dictionary<string, int>                   recruitableUnits = null;
		public Dictionary<string, double>				 maxProduction	  = null;
		public Dictionary<string, UnitTraining>          training         = null;

		public Town() {}

		public Dictionary<string, int> GetUnits() {
			// Only unit entries matter here; building jobs are ignored.
			List<NextEntry> upcoming = next.Values.Where(n => n.clazz == "unitBattle" || n.clazz == "unitDefense").ToList();

			if (upcoming.Count == 0) {
				// With nothing queued, the live dictionary itself is returned; otherwise callers
				// get an adjusted copy.
				return this.units;
			}

			Dictionary<string, int> units = new Dictionary<string, int>(this.units);

			foreach (NextEntry n in upcoming) {
				if (units.ContainsKey(n.type)) {
					// Subtracts what is still unfinished. With 10 units and an entry where total
					// is 5 and completed is 2, the result is 7.
					units[n.type] += n.completed - n.total;
				} else {
					units[n.type]  = n.completed - n.total;
				}
			}

			return units;
		}

		// [0.0; 1.0]
		public float GetEnergyLevel() {
			// A positive energy value supplies power, a negative one draws it. Supplying 30 while
			// drawing 40 gives 0.75, and 0/0 returns 1.0, which avoids dividing by zero.
			int provided = 0;
			int consumed = 0;

			foreach (Building b in buildings.Values) {
				if (b.energy >= 0) {
					provided += b.energy;
				} else {
					consumed -= b.energy;
				}
			}

			// If we provide more energy than we require, we are 100% efficient.
			if (provided >= consumed) {
				return 1.0f;
			}

			return ((float)provided) / consumed;
		}

		public bool IsStorageFull(string resource)
		{
			// Reaching the limit exactly already counts as full.
			return this.wares[resource] >= this.maxWares[resource];
		}

		public bool MayUpgrade(Building b) {
			if (b.level >= b.GetCon().maxLevel) {
				return false;
			}

			// Every required building type must exist in buildings and be at or above its required
			// level.
			if (!b.buildingRequirements.All(e => e.Value <= buildings[e.Key].level)) {
				return false;
			}

			// A building with a queued job cannot be upgraded again until that job is gone.
			if (b.GetNext() != null) {
				return false;
			}

			return true;
		}

		public bool HasSufficientWaresToUpgrade(Building b) {
			return b.upgradeCosts <= Models.town.wares;
		}

		public bool HasSufficientWares(Ware w) {
			return w <= this.wares;
		}

		public int GetJobCoins() {
			int extraCoins  = Models.user.premiumItems.ContainsKey("jobExtra") ? 1 : 0;
			// Without "jobExtra", one queued building earns coins; with it, two are needed.
			int minBuildings = 1 + extraCoins;

			return (GetNextBuildingCount() >= minBuildings) ? Models.con.game.nextJobCoins : 0;
		}

		private NextEntry GetNextBuilding(string type) {
			return next.Values.FirstOrDefault(n => n.clazz == "building" && n.type == type);
		}

		public NextEntry GetNext(string nextClass) {
			return this.next.Values.FirstOrDefault(n => (n.clazz == nextClass));
		}

		private int GetNextBuildingCount() {
			return next.Values.Count(n => n.clazz == "building");
		}

		public int trainingPointsTotal {
			// Points come from the gym's primary effect. The empty private setters make these
			// properties read-only in practice.
			get { return Models.town.buildings["gym"].primaryEffect; }
			private set {}
		}
		public bool HasTrainingPointsSpent() { 
			return training.Values.Any(v => v.total > 0); 
		}
		public int trainingPointsSpent {
			get { return training.Values.Sum(v => v.total); }
			private set {}
		}
		public int trainingPointsFree {
			// For example, 20 total points with 12 spent leaves 8 free.
			get { return trainingPointsTotal - trainingPointsSpent; }
			private set {}
		}

		public enum TrainingSkill {
			POWER,
			HEALTH,
			MEDEVAC
		}

		public class UnitTraining {
			public int power;
			public int health;
			public int medEvac;

			[JsonConstructor]
			public UnitTraining(int power, int health, int medEvac) {
				this.power   = power;
				this.health  = health;
				this.medEvac = medEvac;
			}

			public UnitTraining(UnitTraining ut) : this(ut.power, ut.health, ut.medEvac) {}

			/// <summary>
			/// Derived from the three skills and excluded from JSON, so only the individual values
			/// round-trip.
			/// </summary>
			[JsonIgnore]
			public int total {
				get {
					return power + health + medEvac;
				}
			}

			public UnitTraining Clone() {
				return new UnitTraining(this);
			}

			public int GetValue(TrainingSkill skill) {
				switch (skill) {
					case TrainingSkill.POWER:   return power;
					case TrainingSkill.HEALTH:  return health;
					case TrainingSkill.MEDEVAC: return medEvac;
					default: throw                   new ArgumentException("illegal skill: " + skill);
				}
			}

			public void IncreaseValue(TrainingSkill skill, int amount = 1) {
				ModifyValue(skill, amount);
			}

			public void DecreaseValue(TrainingSkill skill, int amount = 1) {
				ModifyValue(skill, -amount);
			}

			/// <summary>
			/// No bounds are applied, and an unmatched skill changes nothing, unlike GetValue,
			/// which throws.
			/// </summary>
			private void ModifyValue(TrainingSkill skill, int amount) {
				switch (skill) {
					case TrainingSkill.POWER:   power   += amount; break;
					case TrainingSkill.HEALTH:  health  += amount; break;
					case TrainingSkill.MEDEVAC: medEvac += amount; break;
				}
			}

			/// <summary>
			/// An overload rather than an override of object.Equals; it compares the three skill
			/// values field by field.
			/// </summary>
			public bool Equals(UnitTraining t) {
				if (t == null) { return false; }

				return
				  power   == t.power   &&
				  health  == t.health  &&
				  medEvac == t.medEvac;
			}
		}

		public sealed class Building {
			public string type;
			public int level;
			public int upgradeDuration;
			public Ware upgradeCosts;
			public Dictionary<string, int> buildingRequirements;
			public int energy;
			public int primaryEffect;
			public int nextPrimaryEffect;

			public string GetName() {
				return Models.i18n.Get("building." + this.type + ".name");
			}

			public Sprite GetIcon() {
				return GetCon().icon;
			}

			public Sprite GetProductionIcon() {
				return GetCon().primaryEffectIcon;
			}

			public string GetPrimaryEffect() {
				// Localization keys are built from the building type, with the effect formatted
				// using group separators.
				return Models.i18n.Get("building." + this.type + ".effect", "value", this.primaryEffect.ToString("N0"));
			}

			public string GetPrimaryEffectGain() {
				// For example, an effect of 120 with a next effect of 150 renders "+30".
				return Models.i18n.Get("building." + this.type + ".effectGain", "value", "+" + (this.nextPrimaryEffect - this.primaryEffect).ToString("N0"));
			}

			public string GetDescription() {
				return Models.i18n.Get("building." + this.type + ".info");
			}

			public NextEntry GetNext() {
				return Models.town.GetNextBuilding(this.type);
			}

			public Constants.Building GetCon() {
				return Models.con.buildings[this.type];
			}
		}

		public sealed class NextEntry {
			public int nextID;
			public string clazz;
			public string type;
			public int num;
			public int total;
			public DateTime dtStart;
			public DateTime dtEnd;
			public int completed;

			public int GetCompletionCoins() {
				// Prices the remaining time; a finished job yields a negative duration.
				double remainingSec = (dtEnd - App.ServerNow).TotalSeconds;

				return BuyAndStart.GetCoinsForTime(remainingSec);
			}

			public int GetNumLeft() {
				double totalSec = (dtEnd - dtStart).TotalSeconds;
				double remainingSec = (dtEnd - App.ServerNow).TotalSeconds;

				// Assumes units finish evenly over the job. With num 10, 100 s in total and 35 s
				// remaining, ceil(3.5) gives 4 units left.
				return (int)Math.Ceiling((num * remainingSec) / totalSec);
			}
		}
	}
}
