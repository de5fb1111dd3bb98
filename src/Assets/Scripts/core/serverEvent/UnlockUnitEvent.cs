/*
 * Server event carrying a unit type string. Fire notifies static On subscribers, if any.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class UnlockUnitEvent: IServerEvent
	{
		public string unitType;

		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnUnlockUnitEventDelegate On;
		public delegate void OnUnlockUnitEventDelegate(UnlockUnitEvent e);

	}
}
