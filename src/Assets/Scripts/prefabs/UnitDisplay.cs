/*
 * Shows the selected unit's card: enabling sets its type, refreshes it with saved and local
 * training, then activates the object; disabling hides it.
 */
using UnityEngine;
using UnityEngine.UI;

using static drataVio.models.Town;

namespace prefabs
{
	public class UnitDisplay : MonoBehaviour
	{
		public TrainingUnit unit;

		public void Enable(string unitType, UnitTraining baseTraining, UnitTraining currentTraining)
		{
			unit.SetUnitType(unitType);
			unit.Refresh(baseTraining, currentTraining);
			gameObject.SetActive(true);
		}

		public void Disable()
		{
			gameObject.SetActive(false);
		}
	}
}
