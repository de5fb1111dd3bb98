/*
 * Server event carrying a change-type string. Fire hands it to subscribers of the static On event,
 * if there are any.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class GroupRankChangedEvent: IServerEvent
	{
		public string changeType;

		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnGroupRankChangedEventDelegate On;
		public delegate void OnGroupRankChangedEventDelegate(GroupRankChangedEvent e);

	}
}
