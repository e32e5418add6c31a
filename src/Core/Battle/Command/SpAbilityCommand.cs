/*
 * Battle command tagged "sp_ability" that adds no fields of its own to BattleCommand.
 */
using System;

namespace Core.Battle.Command {
	[Serializable]
	public class SpAbilityCommand : BattleCommand {
		public SpAbilityCommand() : base( "sp_ability" ) {

		}
	}
}
