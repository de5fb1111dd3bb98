/*
 * Server event carrying a group's tag and name. Fire passes it to static On subscribers, and
 * groupText turns tag ABC and name Foo into "[ABC] Foo".
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class DismissedFromGroupEvent: IServerEvent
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

		public static event OnDismissedFromGroupEventDelegate On;
		public delegate void OnDismissedFromGroupEventDelegate(DismissedFromGroupEvent e);

	}
}
