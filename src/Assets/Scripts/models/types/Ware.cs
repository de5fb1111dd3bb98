/*
 * Bundles five resource amounts with field-by-field equality, reads by resource name,
 * component-wise comparison, scaling and subtraction.
 */
using System;
using Newtonsoft.Json;

namespace drataVio.models.types {
	public sealed class Ware{
		public int money;
		public int arms;
		public int car;
		public int cig;
		public int tech;

		[JsonConstructor]
		public Ware(int _money, int _arms, int _car, int _cig, int _tech){
			this.money = _money;
			this.cig = _cig;
			this.tech = _tech;
			this.car = _car;
			this.arms = _arms;
		}

		/// <summary>
		/// Copy constructor; all fields are ints, so the new instance shares no state with w.
		/// </summary>
		public Ware(Ware w) : this(w.money, w.arms, w.car, w.cig, w.tech) {}

        public override bool Equals(object o) {
            var other = o as Ware;
            return other != null
                   && other.money == money
                   && other.cig == cig
                   && other.tech == tech
                   && other.car == car
                   && other.arms == arms;
        }

        public override int GetHashCode() {
            return 0; //not implemented
        }

        /// <summary>
        /// Read-only lookup by resource name; any name other than the five listed throws
        /// ArgumentException.
        /// </summary>
        public int this[string res] {
			get {
				switch(res) {
				case "money":
					return money;
				case "arms":
					return arms;
				case "car":
					return car;
				case "cig":
					return cig;
				case "tech":
					return tech;
				default:
					throw new System.ArgumentException("resource type "+res+" invalid");
				}
			}
		}

		/// <summary>
		/// True only when every component is less or equal, so two wares can fail both &lt;= and
		/// &gt;=: money 5, arms 1 against money 3, arms 2 is neither.
		/// </summary>
		public static bool operator <=(Ware w1, Ware w2){
			return w1.money <= w2.money && w1.cig <= w2.cig && w1.tech <= w2.tech && w1.car <= w2.car && w1.arms <= w2.arms;
		}

		public static bool operator >=(Ware w1, Ware w2){
			return w1.money >= w2.money && w1.cig >= w2.cig && w1.tech >= w2.tech && w1.car >= w2.car && w1.arms >= w2.arms;
		}

		/// <summary>
		/// Scales each component: money 10, arms 2 times 3 gives money 30, arms 6.
		/// </summary>
		public static Ware operator *(Ware w1, int scalar){
			return new Ware(w1.money*scalar, w1.arms*scalar, w1.car*scalar, w1.cig*scalar, w1.tech*scalar);
		}

		/// <summary>
		/// Subtracts each component with no floor, so results can be negative.
		/// </summary>
		public static Ware operator -(Ware w1, Ware w2){
			return new Ware (w1.money - w2.money,w1.arms - w2.arms,w1.car - w2.car,w1.cig - w2.cig,w1.tech - w2.tech);
		}

	}
}
