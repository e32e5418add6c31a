/*
 * Weapon popup with the same two steps as the unit window: load the icon sprite by path, then
 * SetData finds that sprite and fills the cell, the stats and the skill text.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using Scenes;
using Scenes.Weapon;
using Shared;

namespace Core
{
    public class WeaponDescriptionWindow : DescriptionWindow
    {
        [SerializeField] private WeaponCellView _cell;
        [SerializeField] private Text _name;
        [SerializeField] private Number _hp;
        [SerializeField] private Number _power;
        [SerializeField] private Text _skillName;
        [SerializeField] private Text _skillDescription;

        public void LoadAssets(WeaponVO vo, SceneAssets sceneAssets, System.Action onLoadFinish)
        {
            // The load result is ignored, and SetData relies on this load having finished before
            // it calls Find.
            StartCoroutine(sceneAssets.LoadAsync(new List<string>(){vo.icon_path}, typeof(Sprite), _ =>
            {
                onLoadFinish();
            }));
        }

        public void SetData(WeaponVO vo, SceneAssets sceneAssets)
        {
            _cell.SetData(vo, sceneAssets.Find<Sprite>(vo.icon_path), SortType.None, -1, null, null, null);
            // The cell's own name is hidden; the name is shown in _name instead.
            _cell.HideName();

            _name.text = vo.name;
            _hp.SetNum(vo.hp, uint.MaxValue);
            _power.SetNum(vo.power, uint.MaxValue);
            _skillName.text = vo.skill_name;
            _skillDescription.text = vo.skill_description;
        }
    }
}
