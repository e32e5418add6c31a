/*
 * Stamp record of an id, a stamp code, a graphic code and a location. Its only constructor needs
 * all four values.
 */
using System;

namespace Core.Battle.Message {
	[Serializable]
	public class Stamp {
		public int id;
		public int stamp_code;
		public string graphic_code;
		public int location;

		public Stamp( int id, int stamp_code, string graphic_code, int location ) {
			this.id = id;
			this.stamp_code = stamp_code;
			this.graphic_code = graphic_code;
			this.location = location;
		}
	}
}
