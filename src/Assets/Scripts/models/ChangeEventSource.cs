/*
 * Gives each model type one static instance and a Changed event. SetData swaps in data only if it
 * is newer, and MaybeFireChanged notifies with the same rule, where version 0 always counts as
 * newer.
 */
using System;

namespace drataVio.models
{
	public abstract class ChangeEventSource<T> where T : ChangeEventSource<T>
	{
		public static T instance { get; protected set; }
		protected static EventHandler<ChangedArgs<T>> _changed;
		public static event EventHandler<ChangedArgs<T>> Changed
		{
			add
			{
				_changed += value;

				// A late subscriber gets the current data at once, with null as old, unless the
				// data still has the initial version -1.
				if(instance != null && instance.version != -1)
				{
					value(null, new ChangedArgs<T>(null, instance));
				}
			}

			remove
			{
				_changed -= value;
			}
		}

		public int version = -1;

		public static T SetData(T now)
		{
			if(instance != null && instance.version >= now.version && now.version != 0)
			{
				return instance;
			}

			T old = instance;
			instance = now;
			return old;
		}

		public static void MaybeFireChanged(T old, T now, object sender = null)
		{
			if(now == null) return;
			if(old != null && old.version >= now.version && now.version != 0) return;

			if(_changed != null) _changed(sender, new ChangedArgs<T>(old, now));
		}
	}
}
