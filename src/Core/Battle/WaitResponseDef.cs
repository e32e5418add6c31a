/*
 * String constants naming four wait points: the init effect, card selection, the turn effect and
 * the end effect.
 */
namespace Core.Battle {
	public class WaitResponseDef {
		public const string WAIT_INIT_EFFECT = "wait_init_effect";
		public const string WAIT_SELECT_CARDS = "wait_select_cards";
		public const string WAIT_TURN_EFFECT = "wait_turn_effect";
		public const string WAIT_END_EFFECT = "wait_end_effect"; 
	}
}
