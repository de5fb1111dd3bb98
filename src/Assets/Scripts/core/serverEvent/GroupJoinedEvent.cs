/*
 * Server event for a group with a tag and name. groupText yields "[tag] name", and Fire notifies
 * static On subscribers if any exist.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class GroupJoinedEvent: IServerEvent
	{
		public string tag;

		public string name;

		public string groupText
		{
			get
			{
				return string.Format("[{0}] {1}", tag, name);
			}
		}

		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnGroupJoinedEventDelegate On;
		public delegate void OnGroupJoinedEventDelegate(GroupJoinedEvent e);

	}
}
