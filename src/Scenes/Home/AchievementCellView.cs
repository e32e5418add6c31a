/*
 * Row of the achievement list: it shows the title, an optional time limit, the status label, the
 * first reward and the progress bar. Its button passes the achievement id to the row's callback.
 * SetButtonStatus makes the button clickable only for Achieved.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.VO;

namespace Scenes.Home
{
    public class AchievementCellView : Shared.TableViewCell<AchievementInfo>
    {
        [SerializeField]
        private Text achieveTitle;
        [SerializeField]
        private GameObject rewardCellPrefab;
        [SerializeField]
        private GameObject rewardCellRoot;
        [SerializeField]
        private Button button;
        [SerializeField]
        private Image labelAchieve;
        [SerializeField]
        private Image labelReceived;
        [SerializeField]
        private Text timeLimit;
        [SerializeField]
        private AchievementProgressBar progressBar;

        public override void UpdateContent(AchievementInfo itemData)
        {
            AchievementVO vo = itemData.achievement;
            achieveTitle.text = vo.name;

            timeLimit.text = itemData.timeLimit;
            // The time-limit text is hidden only when it is exactly an empty string.
            timeLimit.SetActive(itemData.timeLimit != string.Empty);

            button.SetListener(() => itemData.callback(vo.id));

            SetButtonStatus(vo);

            ShowIcons(itemData);

            progressBar.SetData(vo);
        }

        private void SetButtonStatus(AchievementVO vo)
        {
            // Achieved and NotAchieved both show the achieve label, but only Achieved enables the
            // button. Received shows the received label. An unknown status is logged and disables
            // the button while leaving the labels unchanged.
            switch (vo.status)
            {
                case AchievementStatus.Achieved:
                    labelAchieve.SetActive(true);
                    labelReceived.SetActive(false);
                    button.SetInteractable(true);
                    break;
                case AchievementStatus.NotAchieved:
                    labelAchieve.SetActive(true);
                    labelReceived.SetActive(false);
                    button.SetInteractable(false);
                    break;
                case AchievementStatus.Received:
                    labelAchieve.SetActive(false);
                    labelReceived.SetActive(true);
                    button.SetInteractable(false);
                    break;
                default:
                    Debug.LogError("AchievementViewCell.UpdateContent, not found status:" + vo.status);
                    button.SetInteractable(false);
                    break;
            }
        }

        private void ShowIcons(AchievementInfo itemData)
        {
            var rewards = itemData.achievement.rewards;
            // Only rewards[0] is shown, so the list must hold at least one reward; old reward
            // cells are removed first so a reused row does not stack them.
            var reward = rewards[0];
            var sprite = itemData.assets.Find<Sprite>(reward.icon_path);

            // とりあえず最初の報酬だけ表示
            rewardCellRoot.RemoveAll();
            var cell = rewardCellRoot.AddPrefab<Core.RewardCellView>(rewardCellPrefab);
            cell.Init(reward, sprite);
            cell.ShowNumber(reward.num);
            cell.ShowFrame();
            cell.ShowBg();
            cell.Show();
        }
    }
}
