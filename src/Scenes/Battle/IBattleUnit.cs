/*
 * Defines how a battle unit plays out battle messages as coroutines: each method takes a message,
 * a Core.TargetRange and a BattleEffect and returns an IEnumerator the caller steps through. Buff,
 * debuff, cure and dispel also receive the current turn.
 */
using Core.Battle.Message;
using System.Collections;

namespace Scenes.Battle
{
	public interface IBattleUnit
	{
		int id { get; }

		IEnumerator Attacked(Attack attack, Core.TargetRange target_range, BattleEffect effect, bool isFirst);

		IEnumerator Healed(Heal heal, Core.TargetRange target_range, BattleEffect effect, bool isFirst);

		IEnumerator Buffered(Buff buff, int currentTurn, Core.TargetRange target_range, BattleEffect effect, bool isFirst);

		IEnumerator Debuffered(Debuff debuff, int currentTurn, Core.TargetRange target_range, BattleEffect effect, bool isFirst);

		IEnumerator Cured(Cure cure, int currentTurn, Core.TargetRange target_range, BattleEffect effect, bool isFirst);

		IEnumerator Dispelled(Dispel dispel, int currentTurn, Core.TargetRange target_range, BattleEffect effect, bool isFirst);

		/// <summary>
		/// The four periodic effects below take no isFirst flag; Meditation and SpDot also receive
		/// a BattleSp.
		/// </summary>
		IEnumerator Regeneration(Regene regene, Core.TargetRange target_range, BattleEffect effect);

		IEnumerator Poisoned(Poison poison, Core.TargetRange target_range, BattleEffect effect);

		IEnumerator Meditation(Meditation meditation, BattleSp sp, Core.TargetRange target_range, BattleEffect effect);

		IEnumerator SpDot(SpDot sp_dot, BattleSp sp, Core.TargetRange target_range, BattleEffect effect);
	}
}
