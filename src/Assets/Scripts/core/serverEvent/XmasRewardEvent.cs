/*
 * Server event carrying eventType, clazz, type and num values. Fire passes it to static On
 * subscribers when any are present.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class XmasRewardEvent: IServerEvent
	{
		public string eventType;

		public string clazz;

		public string type;

		public int num;

		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnXmasRewardEventDelegate On;
		public delegate void OnXmasRewardEventDelegate(XmasRewardEvent e);

	}
}
