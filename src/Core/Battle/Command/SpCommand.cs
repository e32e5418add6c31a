/*
 * Battle command tagged "sp" that carries an SpType. The constructor goes through SetType, which
 * returns the same instance so calls can be chained.
 */
using System;

namespace Core.Battle.Command {
	[Serializable]
	public class SpCommand : BattleCommand {
		public SpType sp_type;

		public SpCommand( SpType sp_type ) : base( "sp" ) {
			SetType( sp_type );
		}

		public SpCommand SetType( SpType sp_type ) {
			this.sp_type = sp_type;
			return this;
		}
	}
}
