/*
 * Server event carrying a ware type and an amount. Fire forwards it to static On subscribers when
 * any exist.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class TransportPatrolEvent: IServerEvent
	{
		public string wareType;

		public int amount;

		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnTransportPatrolEventDelegate On;
		public delegate void OnTransportPatrolEventDelegate(TransportPatrolEvent e);

	}
}
