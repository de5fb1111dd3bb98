/*
 * Server event carrying stars and needed counts. Fire notifies static On subscribers, if any
 * exist.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class XmasStarEvent: IServerEvent
	{
		public int stars;

		public int needed;

		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnXmasStarEventDelegate On;
		public delegate void OnXmasStarEventDelegate(XmasStarEvent e);

	}
}
