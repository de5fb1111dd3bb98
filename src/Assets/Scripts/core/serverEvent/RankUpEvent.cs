/*
 * Server event carrying a new rank number. Fire notifies static On subscribers if any are present.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class RankUpEvent: IServerEvent
	{
		public int newRank;

		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnRankUpEventEventDelegate On;
		public delegate void OnRankUpEventEventDelegate(RankUpEvent e);

	}
}
