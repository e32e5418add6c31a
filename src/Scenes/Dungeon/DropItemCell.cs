/*
 * Fills one drop-list slot either from a reward the player has already obtained or as a masked
 * unknown entry, and can also mark the slot as an already-cleared reward.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using Core;

namespace Scenes.Dungeon
{
    public class DropItemCell : Core.BaseScript
    {
        [SerializeField] RewardCellView rewardCell;
        [SerializeField] GameObject unknownItemIcon;
        [SerializeField] private Image clearRewardFlg;
        [SerializeField] Text dropName;

        public void Init(RewardVO vo, SceneAssets assets) 
        {
            // Only obtained rewards get their icon, background and frame set up; otherwise the
            // reward cell is just hidden below, and the unknown icon and placeholder name stand
            // in.
            if (vo.get_flg) {
                this.rewardCell.Init(vo, assets.Find<Sprite>(vo.icon_path));
                this.rewardCell.ShowBg();
                this.rewardCell.ShowFrame();
                this.rewardCell.Show();
            }
            this.rewardCell.SetActive(vo.get_flg);
            this.unknownItemIcon.SetActive(!vo.get_flg);
            dropName.text = vo.get_flg ? vo.name : "？？？";
        }

        /// <summary>報酬アイテムをセット</summary>
        public void SetRewardItem(RewardVO vo, SceneAssets assets)
        {
            // The cleared marker is turned off first, so SetClearRewardFlg has to be called after
            // this method for the marker to show.
            this.clearRewardFlg.SetActive(false);
            this.rewardCell.Init(vo, assets.Find<Sprite>(vo.icon_path));
            this.rewardCell.ShowNumber(vo.num, true);
            this.rewardCell.ShowBg();
            this.rewardCell.ShowFrame();
            this.rewardCell.Show();
            this.rewardCell.SetActive(true);
            this.unknownItemIcon.SetActive(false);
            dropName.text = vo.name;
        }

        /// <summary>クリア済み報酬フラグをセット</summary>
        public void SetClearRewardFlg()
        {
            this.clearRewardFlg.SetActive(true);
        }

        public void Show() => this.SetActive(true);
        public void Hide() => this.SetActive(false);
    }
}
