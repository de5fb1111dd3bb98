/*
 * Server event carrying a GetGroupWarInfo.GroupWarInfo value. Fire forwards it to static On
 * subscribers when any exist.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class GroupWarEndEvent: IServerEvent
	{
		public drataVio.core.actions.GetGroupWarInfo.GroupWarInfo groupWar;

		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnGroupWarEndEventDelegate On;
		public delegate void OnGroupWarEndEventDelegate(GroupWarEndEvent e);

	}
}
