/*
 * Server event carrying a ware type and an amount. Fire passes it to static On subscribers, if any
 * are attached.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class TransportRazziaEvent: IServerEvent
	{
		public string wareType;

		public int amount;

		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnTransportRazziaEventDelegate On;
		public delegate void OnTransportRazziaEventDelegate(TransportRazziaEvent e);

	}
}
