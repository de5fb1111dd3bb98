/*
 * Carries the previous and current model instance for Changed handlers; old is null on the
 * immediate delivery to a new subscriber.
 */
using System;

namespace drataVio.models
{
	public class ChangedArgs<T> : EventArgs where T : ChangeEventSource<T>
	{
		public T Old { get { return _old;} }
		public T Now { get { return _now; } }

		private T _old;
		private T _now;

		public ChangedArgs(T old, T now) { _old = old; _now = now; }
	}
}
