/*
 * Server event naming a group by tag and name. groupText formats them as "[tag] name", and Fire
 * raises the static On event.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class DeleteGroupEvent: IServerEvent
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

		public static event OnDeleteGroupEventDelegate On;
		public delegate void OnDeleteGroupEventDelegate(DeleteGroupEvent e);

	}
}
