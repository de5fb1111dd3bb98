/*
 * Holds current and maximum ware counts per building name, and stamps each deserialized instance
 * with the next value of a static counter shared by all instances, so later loads get higher
 * versions.
 */
using System.Runtime.Serialization;
using System.Collections.Generic;

namespace drataVio.models {
    public sealed class Wares : ChangeEventSource<Wares>
    {
        public Dictionary<string, BuildingWares> buildings;

		public class BuildingWares {
			public int wares;
			public int maxWares;
		}

        #region version
        private static int _versionCounter = 0;
        [OnDeserialized()]
        void OnDeserialized(StreamingContext ctx) { version = _versionCounter = _versionCounter + 1; }
        #endregion
    }
}
