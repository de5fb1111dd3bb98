/*
 * Server event carrying statistics for a cleared map. Fire raises the static On event to every
 * current subscriber, and does nothing when none are attached.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace drataVio.core.serverEvent
{
	public class ClearMapEvent: IServerEvent
	{
		public ClearMapEvent.TownMapStats townMapStats;

		public void Fire ()
		{
			if (On != null) On(this);

		}

		public static event OnClearMapEventDelegate On;
		public delegate void OnClearMapEventDelegate(ClearMapEvent e);

		[System.Serializable()]
		public sealed class TownMapStats
		{
			public int iteration;
			public int killed;
			public int lost;
			public int ops;
			public int duration;
			/// <summary>
			/// Reward amounts keyed by string.
			/// </summary>
			public System.Collections.Generic.Dictionary<string,int> rewards;
			public int rankPoints;
		}

	}
}
