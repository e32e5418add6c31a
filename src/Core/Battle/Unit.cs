/*
 * Minimal serializable unit record holding a name, an id and an attribute type.
 */
using System;

namespace Core.Battle {
	[Serializable]
	public class Unit {
		public string name;
		public int id;
		public AttrType attribute_type;
	}
}
