/*
 * Battle command tagged "stamp" that carries an integer code. The code is 0 unless it is given to
 * the constructor or to SetCode.
 */
using System;

namespace Core.Battle.Command {
	[Serializable]
	public class StampCommand : BattleCommand {
		public int code;

		public StampCommand( int code = 0 ) : base( "stamp" ) {
			this.code = code;
		}

		public StampCommand SetCode( int code ) {
			this.code = code;
			return this;
		}
	}
}
