/*
 * Holds the number of men of one unit type in a battle party and reports changes to that number.
 * Each assignment to amount raises AmountChanged with the old and new values, and ApplyDamage also
 * raises DamageEvent with the source and the damage. UnitController and
 * BattlePartyOverlayController react to AmountChanged.
 */
using System;

using drataVio.models;
using static drataVio.models.Constants;

namespace battle
{
	public class BattleUnitModel
	{
		private int _amount;
		
		public event EventHandler<BattleUnitModelAmountEvent> AmountChanged;
		public event ApplyDamageDelegate DamageEvent;
		
		public BattlePartyType partyType { get; private set; }
		public string type { get; private set; }
		public int amount {
			get { return _amount; }
			set {
				int oldAmount = _amount;
				// The event is raised on every assignment, even when the value stays the same.
				_amount = value;
				if(AmountChanged != null)
					AmountChanged(this, new BattleUnitModelAmountEvent(oldAmount, _amount));
			}
		}
		public int startAmount { get; private set; }
		
		public BattleUnitModel(BattlePartyType partyType, string type, int amount)
		{
			this.partyType = partyType;
			this.type = type;
			// Goes through the setter, but no handler can be attached yet, so no event fires;
			// startAmount keeps the initial value.
			this.amount = amount;
			startAmount = amount;
		}
		
		public void ApplyDamage(Unit origin, int damage)
		{
			// The amount is lowered before DamageEvent fires, so handlers already see the new
			// amount.
			amount -= damage;
			if(DamageEvent != null) DamageEvent(origin, damage);
		}
		
		
		public class BattleUnitModelAmountEvent : EventArgs
		{
			public int oldAmount { get; private set; }
			public int newAmount { get; private set; }
			
			public BattleUnitModelAmountEvent(int oldAmount, int newAmount)
			{
				this.oldAmount = oldAmount;
				this.newAmount = newAmount;
			}

			public int GetDelta()
			{
				// Positive for losses: 10 → 7 gives 3.
				return oldAmount - newAmount;
			}
		};
		
		
		public delegate void ApplyDamageDelegate(Unit origin, int damage);
	}
}
