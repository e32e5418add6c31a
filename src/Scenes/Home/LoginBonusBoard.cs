/*
 * Shows one login bonus as a board. The static LoadAssets loads reward assets plus board and title
 * sprites for all bonuses, and only after that can Init look them up for one bonus. The title
 * sprite is set on two images, and ShowHigherTitle and ShowLowerTitle choose which one is visible.
 * Show, hide and stamp calls pass through to the reward list.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Home
{
    public class LoginBonusBoard : BaseScript
    {
        [SerializeField]
        LoginBonusRewardList _rewardList;

        [SerializeField]
        GameObject _content;

        [SerializeField]
        Image _higherTitle;

        [SerializeField]
        Image _lowerTitle;

        [SerializeField]
        Image _boardBg;

        SceneAssets _sceneAssets;

        public static IEnumerator LoadAssets(List<LoginBonusVO> vos, SceneAssets sceneAssets)
        {
            // Rewards from every bonus are flattened into one list, so all reward assets load in a
            // single call.
            yield return RewardVO.LoadAssets(sceneAssets, vos.SelectMany(l => l.rewards).ToList());
            yield return sceneAssets.Load(BuildSpriteAssetPaths(vos), typeof(Sprite));
        }

        static List<string> BuildSpriteAssetPaths(List<LoginBonusVO> vos)
        {
            var paths = new List<string>();
            paths.AddRange(vos.Select(l => l.board_path));
            paths.AddRange(vos.Select(l => l.title_path));
            // Board and title paths are merged and deduplicated, so two bonuses sharing a board
            // sprite request it only once.
            return paths.Distinct().ToList();
        }

        public void Init(LoginBonusVO vo, SceneAssets sceneAssets)
        {
            _sceneAssets = sceneAssets;

            _rewardList.Init(vo, sceneAssets);
            _boardBg.sprite = _sceneAssets.Find<Sprite>(vo.board_path);
            SetTitleSprite(_sceneAssets.Find<Sprite>(vo.title_path));
        }

        void SetTitleSprite(Sprite sprite)
        {
            _lowerTitle.sprite = sprite;
            _higherTitle.sprite = sprite;
            // Both images are resized to the sprite's own pixel size, so each title keeps its
            // dimensions.
            _lowerTitle.SetNativeSize();
            _higherTitle.SetNativeSize();
        }

        public void Show()
        {
            _content.SetActive(true);
            _rewardList.Show();
        }

        public void ShowWithAnimation()
        {
            _content.SetActive(true);
            _rewardList.ShowWithAnimation();
        }

        public void Hide()
        {
            _content.SetActive(false);
            _rewardList.Hide();
        }

        public void ShowHigherTitle()
        {
            _higherTitle.SetActive(true);
            _lowerTitle.SetActive(false);
        }

        public void ShowLowerTitle()
        {
            _higherTitle.SetActive(false);
            _lowerTitle.SetActive(true);
        }

        public void PressStamp()
        {
            _rewardList.PressStamp();
        }

        public LoginBonusRewardCell GetCellReceivedNow()
        {
            return _rewardList.GetCellReceivedNow();
        }
    }
}
