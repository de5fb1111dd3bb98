/*
 * Maps serialized type names to types through a lookup table and ignores the assembly name. A name
 * missing from the table makes the Dictionary indexer throw KeyNotFoundException.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace drataVio.core.actions {
	public class Binder : SerializationBinder {

		private readonly Dictionary<string, Type> _mappings;

		public Binder() : this(new Dictionary<string, Type>()) {}

		public Binder(Dictionary<string, Type> mappings) {
			_mappings = mappings;
		}

		public override Type BindToType(string assemblyName, string typeName) {
			return _mappings[typeName];
		}
	}
}
