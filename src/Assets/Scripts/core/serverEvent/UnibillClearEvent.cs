/*
 * Server event whose Fire calls Unibiller.clearTransactions and raises no event.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class UnibillClearEvent: IServerEvent
	{
		public void Fire ()
		{
			Unibiller.clearTransactions();

		}

	}
}
