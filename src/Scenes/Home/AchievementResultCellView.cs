/*
 * Row of the achievement result list showing one reward. ChargePoint rewards use the serialized
 * power icon, while every other reward loads its icon from the assets by icon_path. The cell then
 * shows the reward with frame and background, and the label is the name followed by "x" and the
 * count, e.g. "x5".
 */
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Home
{
    public class AchievementResultCellView : TableViewCell<AchievementResultInfo>
    {
        [SerializeField]
        private RewardCellView rewardCell;
        [SerializeField]
        private Text rewardName;
        [SerializeField]
        private Sprite powerIcon;

        public override void UpdateContent(AchievementResultInfo itemData)
        {
            var vo = itemData.reward;
            Sprite icon;
            if (vo.content_type == RewardType.ChargePoint)
            {
                // 移動力
                icon = this.powerIcon;
            }
            else
            {
                icon = itemData.assets.Find<Sprite>(vo.icon_path);
            }
            rewardCell.Init(vo, icon);
            rewardCell.Show();
            rewardCell.ShowFrame();
            rewardCell.ShowBg();
            this.rewardName.text = vo.name + "x" + vo.num;
        }
    }
}
