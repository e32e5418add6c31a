/*
 * Wraps one DungeonVO with what a list row needs: the shared click callbacks, the multi flag, and
 * icons looked up from the scene assets once, when the object is built.
 */
using System;
using Core;
using Core.VO;
using UnityEngine;

namespace Scenes.Dungeon
{
    public class DungeonInfo
    {
        public DungeonVO vo;
        public bool multi_flg;
        public Sprite rewardItemIcon;
        public Sprite unitIcon;
        public Sprite requireItemIcon;
        public Action<DungeonVO> onClickCell;

        public Action<DungeonVO> onClickDropListButton;

        public DungeonInfo(DungeonVO vo, SceneAssets assets, Action<DungeonVO> onClickCell, Action<DungeonVO> onClickDropListButton, bool multi_flg)
        {
            this.vo = vo;
            this.multi_flg = multi_flg;
            this.onClickCell = onClickCell;
            this.onClickDropListButton = onClickDropListButton;

            if (vo.reward.content_type != RewardType.QuestClearRewardGem)
            {
                // Left null for the gem clear reward, which the row never draws with an icon.
                rewardItemIcon = assets.Find<Sprite>(vo.reward.icon_path);
            }

            // A require_item code of 0 means no required item, so requireItemIcon stays null.
            if (vo.require_item.code != 0)
            {
                requireItemIcon = assets.Find<Sprite>(vo.require_item.icon_path);
            }
        }
    }
}
