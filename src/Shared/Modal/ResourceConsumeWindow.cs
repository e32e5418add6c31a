/*
 * Confirmation dialog for spending resources: Build instantiates it from a prefab and Init fills
 * it from a Config. Init first sets the warning from the list as given. It then replaces that list
 * with ResourceConsumeVO.ConvertForView and adds one before/after row for each remaining entry
 * that is ChargePoint or has a positive amount, plus an optional reward cell. A supplied
 * chargePoint is written into the player's state as a side effect. The Yes and No callbacks
 * receive the window, and No is also bound to the background button.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using Core;
using Scenes;

namespace Shared.Modal
{
    public class ResourceConsumeWindow : BaseWindow
    {
        /// <summary>
        /// Settings for one dialog. Left at their defaults, the fields give the default title,
        /// empty text, no rows and a hidden reward cell.
        /// </summary>
        public class Config
        {
            public string title = "確認";
            public string mainStr = string.Empty;
            public List<ResourceConsumeVO> vos = new List<ResourceConsumeVO>();
            public Core.VO.RewardVO reward;
            public SceneAssets sceneAssets;
            public ChargePointVO chargePoint;
            public System.Action<ResourceConsumeWindow> onYesClick;
            public System.Action<ResourceConsumeWindow> onNoClick;
        }

        [SerializeField] private Button _background;
        [SerializeField] private Button _yesButton;
        [SerializeField] private Button _noButton;
        [SerializeField] private Text _titleLabel;
        [SerializeField] private Text _contents;
        [SerializeField] private Text _warningText;
        [SerializeField] private GameObject _rewardCellRoot;
        [SerializeField] private GameObject _rewardCellPrefab;
        [SerializeField] private GameObject _resourceTransitionRoot;
        [SerializeField] private GameObject _resourceTransitionPrefab;

        /// <summary>
        /// Logs an error and returns null when the prefab yields no window, so callers must check
        /// the result.
        /// </summary>
        public static ResourceConsumeWindow Build(GameObject prefab, Config config)
        {
            var window = BaseWindow.BuildFromPrefab<ResourceConsumeWindow>(prefab);

            if (window == null)
            {
                Debug.unityLogger.LogError("ResourceConsumeWindow.Build", "window == null");
                return null;
            }

            window.Init(config);

            return window;
        }

        public void Init(Config config)
        {
            // Runs before ConvertForView replaces config.vos, so the warning is based on the
            // entries as the caller gave them.
            SetWarningTextIfNeeded(config.vos);

            // Reassigns the field on the caller's own Config object.
            config.vos = ResourceConsumeVO.ConvertForView(config.vos);

            if (config.chargePoint != null)
            {
                // Writes the given charge point into the global player state before any button is
                // wired.
                App.core.player.charge_point = config.chargePoint;
            }

            // Listeners are added only for non-null callbacks; a missing callback leaves that
            // button without a listener from Init.
            if (config.onYesClick != null)
            {
                _yesButton.onClick.AddListener(() => config.onYesClick(this));
            }

            if (config.onNoClick != null)
            {
                _noButton.onClick.AddListener(() => config.onNoClick(this));
                // Clicking the background counts as No.
                _background.onClick.AddListener(() => config.onNoClick(this));
            }

            _titleLabel.text = config.title;
            _contents.text = config.mainStr;

            CreateRewardCellIfNeeded(config.reward, config.sceneAssets);
            CreateResourceTransitions(config.vos, config.sceneAssets);
        }

        /// <summary>
        /// Hides the warning when no entry is ChargePoint. Otherwise one message is chosen if any
        /// entry of any type has paid false, and the other if all entries are paid.
        /// </summary>
        private void SetWarningTextIfNeeded(List<ResourceConsumeVO> vos)
        {
            var vosHasChargePoint = vos.Where(vo => vo.content.content_type == RewardType.ChargePoint).ToList();
            if (vosHasChargePoint.Count == 0)
            {
                _warningText.SetActive(false);
                return;
            }

            if (vos.Exists(vo => vo.paid == false))
            {
                _warningText.text = "無償神力石から消費されます";
            }
            else
            {
                _warningText.text = "有償神力石のみ使用できます";
            }

            _warningText.SetActive(true);
        }

        /// <summary>
        /// When there is no reward, hides the root and returns null. Otherwise it adds one cell and
        /// turns on parts by type. For example, Unit gets the background, frame, rarities,
        /// attribute icon and weapon icon; Weapon gets only the background, frame and rarities;
        /// Item skips the frame for unit pieces.
        /// </summary>
        private RewardCellView CreateRewardCellIfNeeded(RewardVO vo, SceneAssets sceneAssets)
        {
            if (vo == null)
            {
                _rewardCellRoot.SetActive(false);
                return null;
            }

            _rewardCellRoot.SetActive(true);

            var cell = _rewardCellRoot.AddPrefab<RewardCellView>(_rewardCellPrefab);
            cell.Init(vo, sceneAssets.Find<Sprite>(vo.icon_path));

            switch (vo.content_type)
            {
                case RewardType.Item:
                    cell.ShowBg();

                    if (!vo.IsUnitPiece())
                    {
                        cell.ShowFrame();
                    }

                    cell.ShowAttrIcon();
                    break;
                case RewardType.Unit:
                    cell.ShowBg();
                    cell.ShowFrame();
                    cell.ShowRarities();
                    cell.ShowAttrIcon();
                    cell.ShowWeaponIcon();
                    break;
                case RewardType.Weapon:
                    cell.ShowBg();
                    cell.ShowFrame();
                    cell.ShowRarities();
                    break;
                case RewardType.Avatar:
                    break;
                case RewardType.GardenObject:
                case RewardType.GardenBackground:
                case RewardType.GardenWall:
                case RewardType.GardenFloor:
                case RewardType.GardenAvatar:
                case RewardType.PackItem:
                    break;
                case RewardType.Stamp:
                    break;
                // Unlisted types log an error, but the cell is still shown with only its base
                // init.
                default:
                    Debug.LogError("unknown reward_type:" + vo.content_type);
                    break;
            }

            cell.Show();

            return cell;
        }

        private List<ResourceTransition> CreateResourceTransitions(List<ResourceConsumeVO> vos, SceneAssets sceneAssets)
        {
            var transitions = new List<ResourceTransition>();
            // ChargePoint entries are kept even at zero, while other entries need num > 0; for
            // example, an item with num 0 gets no row.
            foreach (var vo in vos.Where(vo => vo.content.content_type == RewardType.ChargePoint || vo.num > 0))
            {
                transitions.Add(CreateResourceTransition(vo, sceneAssets));
            }

            return transitions;
        }

        /// <summary>
        /// The after value is own_num - num; for example, own 50 and num 30 shows 50 → 20. Only
        /// ChargePoint rows carry the paid-or-free label.
        /// </summary>
        private ResourceTransition CreateResourceTransition(ResourceConsumeVO vo, SceneAssets sceneAssets)
        {
            var before = vo.own_num;
            var after = vo.own_num - vo.num;

            if (vo.content.content_type != RewardType.ChargePoint)
            {
                return CreateResourceTransition(vo, sceneAssets, before, after, string.Empty);
            }

            return CreateResourceTransition(vo, sceneAssets, before, after, vo.paidOrFreeText);
        }

        /// <summary>
        /// Each row reuses the reward cell prefab for its icon.
        /// </summary>
        private ResourceTransition CreateResourceTransition(ResourceConsumeVO vo, SceneAssets sceneAssets, int before, int after, string label = "")
        {
            var cell = _resourceTransitionRoot.AddPrefab<ResourceTransition>(_resourceTransitionPrefab);
            cell.Init(vo.content, _rewardCellPrefab, sceneAssets, before, after, label);

            return cell;
        }
    }
}
