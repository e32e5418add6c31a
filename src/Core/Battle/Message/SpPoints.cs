/*
 * Plain record of three integer values: ability, shuffle and draw_1.
 */
using System;

namespace Core.Battle.Message {
	[Serializable]
	public class SpPoints {
		public int ability;
		public int shuffle;
		public int draw_1;
	}
}
