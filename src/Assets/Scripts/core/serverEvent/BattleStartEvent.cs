/*
 * Carries a battle ID and end time, and passes itself to the handlers of the static On event when
 * Fire is called. The null check keeps Fire from throwing when no handler is attached.
 */
using System;

namespace drataVio.core.serverEvent
{
	public class BattleStartEvent : IServerEvent
	{
		public BattleStart battleStart;

		#region BattleStart

		public class BattleStart
		{
			public Int32 battleID;
			public DateTime dtEnd;
		}

		#endregion

		#region Event

		public delegate void OnBattleStartEventDelegate(BattleStartEvent e);

		public static event OnBattleStartEventDelegate On;

		public void Fire()
		{
			if (On != null)
				On(this);
		}

		#endregion
	}
}
