/*
 * Popup telling the player that a dungeon cannot start because the required item is short, with
 * the held and required counts.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using UnityEngine.Events;

namespace Scenes.Dungeon
{
    public class DungeonTriggerItemView : Core.BaseScript
    {
        [SerializeField] private Button background;
        [SerializeField] private Button okButton;
        [SerializeField] private Text description;
        [SerializeField] private Text itemName;
        [SerializeField] private Text itemNums;
        [SerializeField] private Scenes.Item.ItemCellView itemCell;
        public void Init(DungeonVO dungeon, List<ItemVO> items, SceneAssets sceneAssets)
        {
            // Both the backdrop and the OK button only close the popup.
            this.background.SetListener(this.Hide);
            this.okButton.SetListener(this.Hide);
            this.description.text = string.Format("「{0}」を開始するのに\n必要なアイテムが不足しています", dungeon.name);
            // The held item is found in items by a code matching dungeon.require_item.code, and
            // the first match is used.
            ItemVO itemVO = items.Find(item => item.code == dungeon.require_item.code);
            this.itemName.text = itemVO.name;
            // The counts are shown as held/required, for example 1/3, with the held count in red.
            this.itemNums.text =  string.Format("<color=#f13333>{0}</color>/{1}", itemVO.num, dungeon.require_item.num);
            Sprite sprite = sceneAssets.Find<Sprite>(itemVO.icon_path);
            this.itemCell.SetData(itemVO, sprite, false);
            this.itemCell.ShowIcon();
        }

        public void Show() => this.SetActive(true);
        public void Hide() => this.SetActive(false);
    }
}
