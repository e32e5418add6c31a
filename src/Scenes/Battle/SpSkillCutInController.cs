/*
 * Chooses and launches special-skill cut-ins. Show picks a single cut-in by skill level, a title
 * sprite by weapon type and a combo-number sprite by spIndex, and the cut-in's callback hides the
 * controller when it ends. ShowCombiAttack is a coroutine that picks a background per character
 * and the combination cut-in with a matching slot count, then plays a chain sound and waits for
 * the cut-in.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

using Jalriren.Cri;

using Core;
using Core.Battle;
using Core.Battle.Message;

using Shared;

namespace Scenes.Battle
{
    public class SpSkillCutInController : BattleBaseScript
    {
        [SerializeField]
        private List<SpSkillCutIn> _cutIns;
        [SerializeField]
        private List<SpSkillCombinationCutIn> _combinationCutIns;
        [SerializeField]
        private List<Sprite> _spSkillTitleSprites;
        [SerializeField]
        private List<Sprite> _combiNum;
        [SerializeField]
        private List<Sprite> _combiBgSprite1;
        [SerializeField]
        private List<Sprite> _combiBgSprite2;
        [SerializeField]
        private List<Sprite> _combiBgSprite3;
        [SerializeField]
        private List<Sprite> _combiBgSprite4;
        
        public SpSkillCutIn Show(GameObject prefab, string playerName, AllyUnit unit, string serif, List<SpSlitName> spSplitNames, int spIndex, Sprite skillNameSprite, int skillLevel)
        {
            gameObject.SetActive(true);

            // skillLevel, the weapon type value and spIndex are used directly as list indices.
            var cutIn = _cutIns[skillLevel];

            // 武器タイプ画像の変更
            var spSkillTitleSprite = _spSkillTitleSprites[(int)unit.weapon_type];

            // 奥義番号の割り出し
            var combiNum = _combiNum[spIndex];
            
            cutIn.Show(prefab, playerName, unit, serif, spSplitNames, spSkillTitleSprite, skillNameSprite, combiNum, () =>
            {
                gameObject.SetActive(false);
            });
            // The cut-in is returned while its coroutine is still running; the controller hides
            // itself only from the callback.
            return cutIn;
        }

        public IEnumerator ShowCombiAttack(List<GameObject> prefabs, List<int> rarities)
        {
            var characNum = prefabs.Count;

            gameObject.SetActive(true);
            // 奥義合体時の背景精査
            var combiBgSprites = new List<List<Sprite>>
      {
        _combiBgSprite1,
        _combiBgSprite2,
        _combiBgSprite3,
        _combiBgSprite4
      };
            // Character i takes the i-th of the four background lists, indexed by its rarity. For
            // example, rarities [2, 0] give _combiBgSprite1[2] and _combiBgSprite2[0]. More than
            // four rarities run past combiBgSprites.
            var bgSprites = rarities.Select((t, i) => combiBgSprites[i][t]).ToList();
            // 使用キャラクター毎に処理を変更する演出
            var combinationCutIn = _combinationCutIns.FirstOrDefault(cutIn => cutIn.UnitNum() == characNum);
            // With no cut-in for this character count, the coroutine ends at once without playing
            // any sound.
            if (combinationCutIn == null)
            {
                yield break;
            }
            
            // Two, three and four characters each have their own chain sound; other counts play
            // none.
            switch (characNum)
            {
                case 2:
                    scene.se.Play(CriConsts.SeBattleSystem.Chain02);
                    break;
                case 3:
                    scene.se.Play(CriConsts.SeBattleSystem.Chain03);
                    break;
                case 4:
                    scene.se.Play(CriConsts.SeBattleSystem.Chain04);
                    break;
            }
            
            yield return combinationCutIn.Show(prefabs, bgSprites);
            gameObject.SetActive(false);
        }
    }
}
