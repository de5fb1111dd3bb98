/*
 * Server event with no fields. Fire only signals subscribers of the static On event, if any.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class HasBeenAttackedEvent: IServerEvent
	{
		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnHasBeenAttackedEventDelegate On;
		public delegate void OnHasBeenAttackedEventDelegate(HasBeenAttackedEvent e);

	}
}
