/*
 * Fills one row of the dungeon list from a DungeonInfo. UpdateContent first resets every
 * serialized widget, binds the click handlers and fills the achievement slots. It then picks one
 * layout, multi, daily-limit, normal solo, story or Shikihime, from the multi flag, dungeon type,
 * battle flag and daily limit. Each layout turns on only the widgets it uses, and they share
 * ShowRewardCell for the reward badge. The widgets stay on the cell while it shows entry after
 * entry, so the reset has to run before any layout is drawn.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Dungeon
{
    public class DungeonButtonCell : Shared.TableViewCell<DungeonInfo>
    {
        [SerializeField]
        private GameObject newIcon;

        [SerializeField]
        private GameObject clearIcon;

        [SerializeField]
        private Image background;

        [SerializeField]
        private GameObject soloDetail;

        [SerializeField]
        private Shared.Number soloAp;

        [SerializeField]
        private Image soloAttrType;

        [SerializeField]
        private Shared.Number dailyLimitNum;

        [SerializeField]
        private GameObject multiDetail;

        [SerializeField]
        private Shared.Number multiRp;

        [SerializeField]
        private Image multiBossAttrType;

        [SerializeField]
        private Image requiredItemIcon;

        [SerializeField]
        private Shared.Number requiredItemNum;

        [SerializeField]
        private Text dungeonName;

        [SerializeField]
        private Text storyName;

        [SerializeField]
        private Button button;

        [SerializeField]
        private Core.RewardCellView rewardCell;

        /// <summary>
        /// One image slot per achievement the row can show. Entries beyond the slot count are not
        /// drawn.
        /// </summary>
        [SerializeField]
        private List<Image> dungeonAchievements;
        
        /// <summary>
        /// Index 0 is the icon for a completed achievement and index 1 is the icon for an
        /// incomplete one.
        /// </summary>
        [SerializeField]
        private List<Sprite> dungeonAchievementIcons;

        [SerializeField]
        private Button dungeonDetailButton;

        [SerializeField]
        private Button dungeonWarningDetailButton;

        [SerializeField]
        private GameObject requirement;

        [SerializeField]
        private Text requirementText;

        [SerializeField]
        private Sprite soloBattleDungeonBg;

        [SerializeField]
        private Sprite storyDungeonBg;

        [SerializeField]
        private Sprite shikihimeDungeonBg;

        [SerializeField]
        private Sprite dailyLimitDungeonBg;

        [SerializeField]
        private Sprite multiDungeonBg;

        /// <summary>
        /// Indexed by the numeric value of enemy_attribute_type, so the list order must follow that
        /// enum's values.
        /// </summary>
        [SerializeField]
        private List<Sprite> attrIcons;

        public override void UpdateContent(DungeonInfo info)
        {
            // A layout never hides what an earlier entry turned on. Without this reset, a row that
            // showed a multi dungeon would keep multiDetail visible when it next shows a solo one.
            ResetDungeonInfo();

            // The closures capture this call's info, so a click reports the DungeonVO the row is
            // showing now.
            dungeonDetailButton.SetListener(() => info.onClickDropListButton(info.vo));
            dungeonWarningDetailButton.SetListener(() => info.onClickDropListButton(info.vo));
            button.SetListener(() => info.onClickCell(info.vo));
            
            // Example: with 3 slots and 2 achievements, slots 0 and 1 get their icons and are
            // shown, and slot 2 is hidden.
            for (var i = 0; i < dungeonAchievements.Count; i++)
            {
                var dungeonAchievement = dungeonAchievements[i];

                if (i >= info.vo.dungeon_achievements.Count)
                {
                    dungeonAchievement.SetActive(false);
                    continue;
                }

                dungeonAchievement.sprite = info.vo.dungeon_achievements[i].isCompleted
                    ? dungeonAchievementIcons[0]
                    : dungeonAchievementIcons[1];
                dungeonAchievement.SetActive(true);
            }

            if (info.multi_flg) // マルチダンジョン
            {
                SetMultiDungeonCell(info, attrIcons);
            }
            else
            {
                // The switch has no default. Any other dungeon type keeps only the reset state and
                // the achievements.
                switch (info.vo.dungeon_type)
                {
                    case Core.VO.DungeonVO.DungeonType.Main: // クエスト|デイリーダンジョン
                        if (info.vo.battle_flg) // 戦闘フラグON = 通常のクエスト
                        {
                            if (info.vo.daily_limit > 0) // デイリーリミットのあるダンジョン
                            {
                                SetDailyLimitDungeonCell(info, attrIcons);
                            }
                            else
                            {
                                SetSoloNormalDungeonCell(info, attrIcons);
                            }
                        }
                        else // 戦闘フラグOFF = イベント冒頭の演出
                        {
                            SetStoryDungeonCell(info);
                        }

                        break;
                    case Core.VO.DungeonVO.DungeonType.Shikihime:
                        SetShikihimeDungeonCell(info, attrIcons);
                        break;
                }
            }

            // This runs after the layout code, so it overrides it. An unselectable entry shows the
            // requirement panel but hides its text, including any unlock message a layout wrote.
            if (!info.vo.selectable_flg)
            {
                requirement.SetActive(true);
                requirementText.SetActive(false);
            }
        }

        private void ResetDungeonInfo()
        {
            dungeonName.text = String.Empty;
            storyName.text = String.Empty;
            requirement.SetActive(false);
            requirementText.SetActive(true);
            button.enabled = true;
            soloAp.Reset();
            dailyLimitNum.Reset();
            soloDetail.SetActive(false);
            multiDetail.SetActive(false);
            rewardCell.Hide();
            dungeonDetailButton.SetActive(false);
            dungeonWarningDetailButton.SetActive(false);
            newIcon.SetActive(false);
            clearIcon.SetActive(false);
        }

        private void SetSoloNormalDungeonCell(DungeonInfo info, List<Sprite> attrIcons)
        {
            background.sprite = soloBattleDungeonBg;
            dungeonName.text = info.vo.name;
            newIcon.SetActive(info.vo.new_flg);
            clearIcon.SetActive(info.vo.clear_flg);
            soloAp.SetNum(info.vo.stamina, uint.MaxValue, 0);
            // Casting the attribute enum to int gives the position in attrIcons.
            soloAttrType.sprite = attrIcons[(int) info.vo.enemy_attribute_type];
            soloDetail.SetActive(true);
            ShowRewardCell(info.vo.reward, info.rewardItemIcon, !info.vo.clear_flg);
            dungeonDetailButton.SetActive(!info.vo.IsWarning);
            dungeonWarningDetailButton.SetActive(info.vo.IsWarning);
        }

        private void SetDailyLimitDungeonCell(DungeonInfo info, List<Sprite> attrIcons)
        {
            background.sprite = dailyLimitDungeonBg;
            dungeonName.text = info.vo.name;
            newIcon.SetActive(info.vo.new_flg);
            clearIcon.SetActive(info.vo.clear_flg);
            soloAp.SetNum(info.vo.stamina, uint.MaxValue, 0);
            soloAttrType.sprite = attrIcons[(int) info.vo.enemy_attribute_type];
            soloDetail.SetActive(true);
            ShowRewardCell(info.vo.reward, info.rewardItemIcon, !info.vo.clear_flg);
            dungeonDetailButton.SetActive(!info.vo.IsWarning);
            dungeonWarningDetailButton.SetActive(info.vo.IsWarning);
            // Shows the entries left today. Example: daily_limit 3 and daily_enter_num 1 show 2.
            dailyLimitNum.SetNum(info.vo.daily_limit - info.vo.daily_enter_num, uint.MaxValue, 0);
        }


        /// <summary>
        /// Story entries put their name in storyName instead of dungeonName, show no stamina or
        /// attribute, and leave both detail buttons hidden from the reset.
        /// </summary>
        private void SetStoryDungeonCell(DungeonInfo info)
        {
            background.sprite = storyDungeonBg;
            storyName.text = info.vo.name;
            ShowRewardCell(info.vo.reward, info.rewardItemIcon, !info.vo.clear_flg);
            newIcon.SetActive(info.vo.new_flg);
            clearIcon.SetActive(info.vo.clear_flg);
        }

        private void SetShikihimeDungeonCell(DungeonInfo info, List<Sprite> attrIcons)
        {
            background.sprite = shikihimeDungeonBg;
            dungeonName.text = info.vo.name;
            // A locked cell turns off the Button component, but it is never turned back on here. The
            // reset turns it back on before the next entry is drawn.
            if (info.vo.unit.level < info.vo.required_unit_level)
            {
                button.enabled = false;
                // Builds the unlock message from the unit's name and the required level. While the
                // entry is locked, the new and clear icons stay hidden.
                requirementText.text = $"{info.vo.unit.name}のレベルを{info.vo.required_unit_level}にすると解放されます";
                requirement.SetActive(true);
            }
            else
            {
                newIcon.SetActive(info.vo.new_flg);
                clearIcon.SetActive(info.vo.clear_flg);
            }

            soloAp.SetNum(info.vo.stamina);
            rewardCell.Init(info.vo.reward, info.rewardItemIcon);
            ShowRewardCell(info.vo.reward, info.rewardItemIcon, !info.vo.clear_flg);
        }

        private void SetMultiDungeonCell(DungeonInfo info, List<Sprite> attrIcons)
        {
            background.sprite = multiDungeonBg;
            dungeonName.text = info.vo.name;
            // Example: with require_rank 10 and a player rank of 8, the lock text is shown. Unlike
            // the Shikihime lock, the button stays enabled.
            if (info.vo.require_rank > Core.App.core.player.rank.rank)
            {
                requirement.SetActive(true);
                requirementText.text = $"ランク{info.vo.require_rank}以上で解放";
            }
            else
            {
                newIcon.SetActive(info.vo.new_flg);
                clearIcon.SetActive(info.vo.clear_flg);
            }

            multiRp.SetNum(info.vo.rp);
            multiBossAttrType.sprite = attrIcons[(int) info.vo.enemy_attribute_type];
            multiDetail.SetActive(true);
            dungeonDetailButton.SetActive(!info.vo.IsWarning);
            dungeonWarningDetailButton.SetActive(info.vo.IsWarning);
            ShowRewardCell(info.vo.reward, info.rewardItemIcon, !info.vo.clear_flg);
        }

        /// <summary>
        /// Does nothing when reward.num is 0 or less, leaving the cell hidden from the reset. A gem
        /// clear reward hides the cell. Activate is passed true while the dungeon is uncleared.
        /// </summary>
        private void ShowRewardCell(Core.VO.RewardVO reward, Sprite rewardIcon, bool activete)
        {
            if (reward.num > 0)
            {
                switch (reward.content_type)
                {
                    case Core.RewardType.QuestClearRewardGem:
                        rewardCell.Hide();
                        return;
                    case Core.RewardType.Unit:
                    case Core.RewardType.Item:
                    case Core.RewardType.Armor:
                    case Core.RewardType.Accessory:
                    // The listed types take the same path as default. Every reward type except the
                    // gem clear reward is drawn with its icon.
                    default:
                        rewardCell.Init(reward, rewardIcon);
                        break;
                }

                rewardCell.ShowBg();
                rewardCell.ShowNumber(reward.num);
                rewardCell.Show();
                
                // Called last, after the background, number and cell have been shown, with the
                // flag from the layout.
                rewardCell.Activate(activete);
            }
        }
    }
}
