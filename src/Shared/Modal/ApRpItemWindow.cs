/*
 * Builds the recovery-item window shown when AP or RP falls short for a dungeon: a header chosen
 * by item type, then DungeonItemCell rows, the charge-point row first and one row per item after
 * it. A row click stores the chosen reward, the amount to spend and the amount recovered in the
 * public fields, then hands the window to onItemSelect, which reads those fields.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Core;
using Core.VO;
using Scenes;

namespace Shared.Modal
{
    public class ApRpItemWindow : BaseWindow
    {

        #region 背景や説明文
        [SerializeField]
        private Button background;
        [SerializeField]
        private Button closeButton;
        [SerializeField]
        private Text title;
        [SerializeField]
        private Text description;
        #endregion
        [SerializeField]
        private GameObject itemList;
        [SerializeField]
        private GameObject apItemCell;

        private Action<ApRpItemWindow> onItemSelect;

        [HideInInspector]
        public RewardVO rewardVO;
        [HideInInspector]
        public int useNum;
        [HideInInspector]
        public int val;

        /// <summary>
        /// Returns null after logging when the prefab yields no window, so callers must check the
        /// result.
        /// </summary>
        public static ApRpItemWindow Build(GameObject prefab, ItemType itemType, List<ItemVO> items, DungeonVO dungeon, SceneAssets assets, Action<ApRpItemWindow> onItemSelect, Action<ApRpItemWindow> onClose)
        {
            var window = BaseWindow.BuildFromPrefab<ApRpItemWindow>(prefab);
            if (window == null)
            {
                Debug.unityLogger.LogError("ApRpItemWindow.Build", "window == null");
                return null;
            }
            window.Init(itemType, items, dungeon, assets, onItemSelect, onClose);
            return window;
        }

        public void Init(ItemType itemType, List<ItemVO> items, DungeonVO dungeon, SceneAssets assets, Action<ApRpItemWindow> onItemSelect, Action<ApRpItemWindow> onClose)
        {
            this.onItemSelect = onItemSelect;

            //閉じる
            background.SetListener(() => onClose(this));
            closeButton.SetListener(() => onClose(this));

            //タイトル
            switch (itemType)
            {
                // Item types other than Ap and Rp leave the title and description as the prefab
                // has them.
                case ItemType.Ap:
                    title.text = "AP不足";
                    description.text = string.Format("「{0}」を開始するには\n APが{1}必要です。APを回復しますか？", dungeon.name, dungeon.stamina);
                    break;
                case ItemType.Rp:
                    title.text = "RP不足";
                    description.text = string.Format("「{0}」に参加するには\nRPが{1}必要です。RPを回復しますか？", dungeon.name, 1);
                    break;
            }

            //子を削除
            itemList.RemoveAll();

            //神力石は先に
            var chargeVo = RewardVO.BuildChargePoint(Core.App.core.player.charge_point.Point);
            var dummyItem = BuildDummyItemVO();

            // The charge-point row is added before the item loop so it sits at the top of the
            // list; its ItemVO is the dummy from BuildDummyItemVO.
            itemList.AddPrefab<DungeonItemCell>(apItemCell).Init(chargeVo, itemType, dungeon, OnClickItemCell, assets, dummyItem);
            foreach (var itemVo in items)
            {
                var rewardVo = RewardVO.Build(RewardType.Item, itemVo.code, itemVo.num, itemVo.name, RarityType.None);
                rewardVo.graphic_code = itemVo.graphic_code;
                rewardVo.rarity_type = (RarityType)itemVo.rarity_type;
                itemList.AddPrefab<DungeonItemCell>(apItemCell).Init(rewardVo, itemType, dungeon, OnClickItemCell, assets, itemVo);
            }
        }

        /// <summary>
        /// Called by a DungeonItemCell with useNum (units or charge points to spend) and val (AP or
        /// RP recovered); the fields are set before onItemSelect so the callback sees them.
        /// </summary>
        private void OnClickItemCell(RewardVO rewardVO, int useNum, int val)
        {
            this.rewardVO = rewardVO;
            this.useNum = useNum;
            this.val = val;
            this.onItemSelect(this);
        }

        /// <summary>
        /// Its value of 100 means one charge-point unit counts as 100 percent of max AP in
        /// DungeonItemCell's AP formula, and its num is the player's charge points, compared there
        /// with the points needed.
        /// </summary>
        private ItemVO BuildDummyItemVO()
        {
            //神力石用のダミー
            var itemVO = new ItemVO();
            itemVO.value = 100;
            itemVO.num = Core.App.core.player.charge_point.Point;
            return itemVO;
        }

    }
}
