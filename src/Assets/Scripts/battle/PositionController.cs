/*
 * A slot on the battlefield that holds at most one unit model and asks BattleController to spawn,
 * look up or destroy that model's UnitController. SetData has to come first, because the other
 * methods use _battleController. MoveUnitTo hands the model over to another slot and sends the
 * existing controller running there, without spawning a new one.
 */
using UnityEngine;
using static drataVio.models.Constants;

namespace battle
{
	public class PositionController : MonoBehaviour
	{
		public BattleUnitModel unitModel { get; private set; }
		public UnitPosition con { get { return _position; } }
		
		protected BattleController _battleController;
		protected BattlePartyType _type;
		protected UnitPosition _position;
		
		public virtual void SetData(BattleController battleController, BattlePartyType type, UnitPosition position)
		{
			_battleController = battleController;
			_type = type;
			_position = position;
		}
		
		public virtual UnitController SetUnit(BattleController.UnitPrefabType type, BattleUnitModel newUnitModel, bool runToPosition = true)
		{
			// Replacing a unit first destroys the previous unit's controller.
			if(unitModel != null) {
				RemoveUnit();
			}
			
			unitModel = newUnitModel;
			UnitController unit = _battleController.AddUnit(type, newUnitModel);
			unit.SetData(this, newUnitModel);
			
			if(runToPosition) {
				unit.RunToPosition(transform.position);
			} else {
				// With runToPosition false the agent is warped onto the slot instead of running
				// there.
				unit.SetWorldPosition(transform.position);
			}
			
			return unit;
		}
		
		public virtual void RemoveUnit()
		{
			if(unitModel == null) return;
			
			_battleController.RemoveUnit(unitModel);
			unitModel = null;
		}
		
		public virtual UnitController MoveUnitTo(PositionController newPosition)
		{
			// Returns null, and leaves everything unchanged, when the slot is empty or its unit
			// has no men left.
			if(unitModel == null || unitModel.amount <= 0) return null;
			
			newPosition.unitModel = unitModel;
			// GetUnit runs before unitModel is cleared, because it uses this slot's model to find
			// the controller.
			UnitController unit = GetUnit();
			unit.ChangePosition(newPosition);
			unitModel = null;
			
			return unit;
		}
		
		public UnitController GetUnit()
		{
			if(unitModel == null) return null;
			return _battleController.GetUnit(unitModel);
		}
	}
}
