/*
 * Adds battle-unit display behaviour on top of BattleBaseScript: buff and debuff lists for
 * subclasses to fill, a debuff lookup, a heal-number popup, a miss animation coroutine and a skill
 * effect with its sound. Dispose empties and releases both lists before the base disposal, so
 * ContainDebuff is only usable before Dispose.
 */
using Scenes.Battle;
using Shared;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Core.Battle.Message;

namespace Scenes.Battle
{
    public class BaseBattleUnit : BattleBaseScript
    {
        [SerializeField]
        protected Animator heal;

        [SerializeField]
        protected Animator miss;


        protected List<Core.Battle.Message.BuffInfo> _buffs = new List<Core.Battle.Message.BuffInfo>();
        protected List<DebuffInfo> _debuffs = new List<DebuffInfo>();

        public override void Dispose()
        {
            _buffs.Clear();
            _buffs = null;

            _debuffs.Clear();
            _debuffs = null;

            base.Dispose();
        }

        public bool ContainDebuff(Core.DebuffType debuff_type)
        {
            // True if at least one stored debuff has the given type; an empty list gives false.
            return _debuffs.Any(d => d.type == debuff_type);
        }

        protected void ShowHealPoint(Core.Battle.Message.Heal a_heal)
        {
            // The popup is activated before its Number child is looked up, and it stays visible
            // until HideHealPoint is called.
            heal.gameObject.SetActive(true);
            var num = heal.GetComponentInChildren<Number>();
            num.SetNum(a_heal.amount, new Color32(255, 41, 255, 164), 0);
        }

        protected void HideHealPoint()
        {
            heal.gameObject.SetActive(false);
        }

        protected IEnumerator Miss()
        {
            miss.gameObject.SetActive(true);
            // One frame passes after activation before the animation wait starts; the object is
            // hidden once the wait ends.
            yield return null;
            yield return new WaitForAnimation(miss, 0, 0.8f);
            miss.gameObject.SetActive(false);
        }

        protected virtual void ShowEffect(BattleEffect effect)
        {
            // A null effect plays neither sound nor visuals.
            if (effect == null) { return; }

            var executed_damage = 100f;
            // The sound is chosen by the effect's name, and the effect is then shown at this
            // unit's transform.
            scene.skillSe.Play(effect.name);
            effect.Show(transform, executed_damage);
        }
    }
}
