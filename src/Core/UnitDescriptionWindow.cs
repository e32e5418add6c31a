/*
 * Unit popup with a two-step flow. LoadAssets loads the face icon sprite asynchronously and then
 * signals completion. SetData, called after that, looks the sprite up by the same path and fills
 * the cell, the stats and both abilities.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using Scenes;
using Scenes.Unit;
using Shared;

namespace Core
{
    public class UnitDescriptionWindow : DescriptionWindow
    {
        [SerializeField] private UnitCellView _cell;
        [SerializeField] private Text _name;
        [SerializeField] private Number _hp;
        [SerializeField] private Number _power;
        [SerializeField] private Text _spAbilityName;
        [SerializeField] private Text _spAbilityDescription;
        [SerializeField] private Text _abilityName;
        [SerializeField] private Text _abilityDescription;

        public void LoadAssets(UnitVO vo, SceneAssets sceneAssets, System.Action onLoadFinish)
        {
            // The coroutine runs on this window, so the window must be active. The load result is
            // ignored; SetData fetches the sprite later with Find.
            StartCoroutine(sceneAssets.LoadAsync(new List<string>(){vo.face_icon_path}, typeof(Sprite), _ =>
            {
                onLoadFinish();
            }));
        }

        public void SetData(UnitVO vo, SceneAssets sceneAssets)
        {
            _cell.SetData(vo, sceneAssets.Find<Sprite>(vo.face_icon_path), SortType.None, null, null, null);

            _name.text = vo.name;
            // Uses the nested total when it is positive and the flat total otherwise; for example,
            // hp.total_hp 0 with total_hp 1200 shows 1200. Power follows the same rule.
            _hp.SetNum(vo.hp.total_hp > 0 ? vo.hp.total_hp : vo.total_hp, uint.MaxValue);
            _power.SetNum(vo.power.total_power > 0 ? vo.power.total_power : vo.total_power, uint.MaxValue);
            _spAbilityName.text = vo.sp_battle_ability.name;
            _spAbilityDescription.text = vo.sp_battle_ability.description;
            _abilityName.text = vo.battle_ability.name;
            _abilityDescription.text = vo.battle_ability.description;
        }
    }
}
