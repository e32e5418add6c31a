/*
 * Pre-attack message. sortedActions builds a new list ordered by order on each call, and actions
 * with equal order keep the order they arrived in.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.Battle.Message {
	[Serializable]
	public class PreAttackInfo : BattleMessage {
		public List<UnitAction> actions;

		public List<UnitAction> sortedActions {
			get {
				return actions.OrderBy( a => a.order ).ToList();
			}
		}
	}
}
