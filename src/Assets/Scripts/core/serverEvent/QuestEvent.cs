/*
 * Server event carrying a UserQuest. Fire passes it to static On subscribers, if any.
 */
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class QuestEvent: IServerEvent
	{
		public drataVio.models.User.UserQuest quest;

		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnQuestEventDelegate On;
		public delegate void OnQuestEventDelegate(QuestEvent e);

	}
}
