/*
 * Global model holding trade prices and the next group-war time, with change notifications.
 */
using System;
using System.Collections.Generic;

namespace drataVio.models
{
	public sealed class All : ChangeEventSource<All>
	{
		public Dictionary<string, double> tradePrices = null;
		public DateTime? nextGroupWar;

		public All()
		{
		}
	}
}
