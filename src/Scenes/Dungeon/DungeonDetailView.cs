/*
 * Fills the dungeon detail popup from a DungeonDetailVO. Init binds the background and close
 * buttons to Hide, fills the achievement slots, and rebuilds the scroll list with the clear reward
 * first and then each drop in order. It also shows a turn-limit alert when the dungeon has one.
 * Show and Hide only toggle the view.
 */
using Core;
using Core.VO;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Dungeon
{
    public class DungeonDetailView : BaseScript
    {
        [SerializeField]
        private Button background;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private GameObject dungeonAchievementTitle;

        [SerializeField]
        private GameObject dungeonAchievementList;

        [SerializeField]
        private List<DungeonAchievementCell> dungeonAchievementItems;

        [SerializeField]
        private GameObject deathTimerTurnAlert;

        [SerializeField]
        private GameObject dropList;

        [SerializeField]
        private GameObject scrollArea;

        [SerializeField]
        private GameObject dropItemCellPrefab;

        public void Init(DungeonDetailVO vo, SceneAssets assets)
        {
            background.SetListener(Hide);
            closeButton.SetListener(Hide);

            // With no achievements, the title and list are both hidden. Otherwise, slots past the
            // achievement count are hidden.
            if (vo.dungeon_achievements.Count > 0)
            {
                for (var i = 0; i < dungeonAchievementItems.Count; i++)
                {
                    if (vo.dungeon_achievements.Count <= i)
                    {
                        dungeonAchievementItems[i].SetActive(false);
                    }
                    else
                    {
                        dungeonAchievementItems[i].Init(vo.dungeon_achievements[i]);
                        dungeonAchievementItems[i].SetActive(true);
                    }
                }

                dungeonAchievementTitle.SetActive(true);
                dungeonAchievementList.SetActive(true);
            }
            else
            {
                dungeonAchievementTitle.SetActive(false);
                dungeonAchievementList.SetActive(false);
            }

            // The scroll list is emptied before the reward and drop cells are added again from the
            // prefab.
            scrollArea.RemoveAll();

            DropItemCell cell = null;

            // dropItemに報酬情報を入れる
            if (vo.reward.content_type != RewardType.QuestClearRewardGem)
            {
                cell = scrollArea.AddPrefab<DropItemCell>(dropItemCellPrefab);
                cell.SetRewardItem(vo.reward, assets);
                // rewardなので獲得済みフラグONする
                cell.SetClearRewardFlg();
                cell.Show();
            }

            // 報酬のcell入れる。
            for (var i = 0; i < vo.drops.Count; i++)
            {
                cell = scrollArea.AddPrefab<DropItemCell>(dropItemCellPrefab);
                cell.Init(vo.drops[i], assets);
                cell.Show();
            }

            // Example: a death_timer_turn of 5 puts "5ターン経過で敗北" in the child Text. A value of 0 or
            // less hides the alert.
            if (vo.death_timer_turn > 0)
            {
                deathTimerTurnAlert.SetActive(true);
                deathTimerTurnAlert.FindDeep<Text>("Text").text = vo.death_timer_turn.ToString() + "ターン経過で敗北";    
            }
            else
            {
                deathTimerTurnAlert.SetActive(false);
            }
        }

        public void Show()
        {
            SetActive(true);
        }

        public void Hide()
        {
            SetActive(false);
        }
    }
}
