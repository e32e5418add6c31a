/*
 * One before/after row of the consumption dialog: it adds a reward cell with the content's icon,
 * then shows both counts and an optional label, which defaults to empty.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Scenes;
using Shared;

namespace Shared.Modal
{
    public class ResourceTransition : BaseScript
    {
        [SerializeField] private GameObject _rewardCellRoot;
        [SerializeField] private Number _beforeNum;
        [SerializeField] private Number _afterNum;
        [SerializeField] private Text _label;

        public void Init(RewardVO vo, GameObject rewardCellPrefab, SceneAssets sceneAssets, int before, int after, string str = "")
        {
            var cell = _rewardCellRoot.AddPrefab<RewardCellView>(rewardCellPrefab);
            // The sprite is looked up in sceneAssets by icon_path; it is not loaded here.
            cell.Init(vo, sceneAssets.Find<Sprite>(vo.icon_path));

            _beforeNum.SetNum(before, uint.MaxValue);
            _afterNum.SetNum(after, uint.MaxValue);

            _label.text = str;
        }        
    }
}
