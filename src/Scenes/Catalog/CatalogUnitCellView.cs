/*
 * Drives one catalog grid cell that shows either a unit or an enemy. SetUnitData and SetEnemyData
 * each switch between the two face images and set the frame, background, name and the placeholder
 * text for the disabled overlay. They also resize the weapon icon and wire the click. They
 * activate the cell before calling onInit, so onInit can still dim the cell with Activate(false).
 * Clear blanks the visuals and click listeners for cells that a row hides.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using Scenes.Unit;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Catalog
{
    public class CatalogUnitCellView : BaseScript
    {
        [SerializeField] private Image unitFaceIcon;
        [SerializeField] private Image enemyFaceIcon;
        [SerializeField] private Image frame;
        [SerializeField] private Image bg;
        [SerializeField] private Image weaponAttrIcon;
        [SerializeField] private Image defeatRewardIcon;
        [SerializeField] private Button button;
        [SerializeField] private Image disable;
        [SerializeField] private Text unitName;
        [SerializeField] private Text disableText;
        [SerializeField] private Sprite enemyBgImage;
        [SerializeField] private Sprite enemyFrameImage;
        [SerializeField] private Sprite enemyRewardAchieveImage;
        [SerializeField] private Sprite enemyRewardCompleteImage;

        /// <summary>
        /// SetUnitData sets only unitVO and SetEnemyData only enemyVO, so callers should read the
        /// one matching the data last set.
        /// </summary>
        [HideInInspector] public UnitVO unitVO;
        [HideInInspector] public EnemyCatalogDetailVO enemyVO;

        public UnityAction<CatalogUnitCellView> onInit;
        public UnityAction<CatalogUnitCellView> onClick;
        /// <summary>
        /// This is the weapon icon's intended scale on screen; SetIconSize divides it by the cell's
        /// own scale.
        /// </summary>
        private float defaultWeaponAttrIconScale = 0.56f;

        /// <summary>
        /// Looked up with GetComponent each time, so UnitIconAssets must be on the same GameObject.
        /// </summary>
        private UnitIconAssets iconAssets { get { return GetComponent<UnitIconAssets>(); } }

        public void SetUnitData(UnitVO unitVO, Sprite faceIcon, UnityAction<CatalogUnitCellView> onInit = null, UnityAction<CatalogUnitCellView> onClick = null)
        {
            this.unitVO = unitVO;
            unitFaceIcon.sprite = faceIcon;
            unitFaceIcon.SetActive(true);
            enemyFaceIcon.SetActive(false);
            this.onInit = onInit;
            this.onClick = onClick;

            // The icon comes from the attribute and weapon type pair, while the frame and
            // background below come from rarity.
            weaponAttrIcon.sprite = iconAssets.GetWeaponAttrIcon(unitVO.attribute_type, unitVO.weapon_type);
            weaponAttrIcon.SetActive(true);
            defeatRewardIcon.SetActive(false);

            unitName.text = unitVO.name;

            frame.sprite = iconAssets.GetFrame(unitVO.rarity_type);
            bg.sprite = iconAssets.GetBg(unitVO.rarity_type);

            disableText.text = "未入手";
            SetIconSize();

            if (onClick != null) button.SetListener(() => { onClick(this); });
            Activate(true);

            if (onInit != null) { onInit(this); }
        }

        public void SetEnemyData(EnemyCatalogDetailVO enemyVO, Sprite faceIcon, UnityAction<CatalogUnitCellView> onInit = null, UnityAction<CatalogUnitCellView> onClick = null)
        {
            this.enemyVO = enemyVO;
            enemyFaceIcon.sprite = faceIcon;
            unitFaceIcon.SetActive(false);
            enemyFaceIcon.SetActive(true);
            this.onInit = onInit;
            this.onClick = onClick;

            weaponAttrIcon.SetActive(false);

            // The defeat reward badge follows the enemy's reward status, whereas units always have
            // it hidden.
            SetDefeatStatus(enemyVO.status);

            unitName.text = enemyVO.enemy_unit.name;

            // All enemies share the serialized frame and background sprites instead of
            // rarity-based ones.
            frame.sprite = enemyFrameImage;
            bg.sprite = enemyBgImage;

            disableText.text = "未討伐";
            SetIconSize();

            if (onClick != null) button.SetListener(() => { onClick(this); });
            Activate(true);

            if (onInit != null) { onInit(this); }
        }

        public void Clear()
        {
            unitVO = null;
            unitFaceIcon.sprite = null;
            enemyFaceIcon.sprite = null;
            unitName.text = string.Empty;
            frame.sprite = null;
            bg.sprite = null;
            weaponAttrIcon.sprite = null;

            // Removing listeners keeps a hidden, reused cell from firing the click of its previous
            // data.
            button.onClick.RemoveAllListeners();
        }

        /// <summary>
        /// Passing false shows the disable overlay, draws the frame and weapon icon in one fixed
        /// colour and both face images in another, and replaces the name with a placeholder.
        /// Passing true hides the overlay and sets all four images to the active colour, but it
        /// does not restore the name; only the Set methods write that.
        /// </summary>
        public void Activate(bool activate)
        {
            disable.SetActive(!activate);

            var attrIcons = new List<Image>() { frame, weaponAttrIcon };
            foreach (var icon in attrIcons)
            {
                icon.color = (activate) ? ColorExtensions.ToColor(0xffffffff) : ColorExtensions.ToColor(0x7c7c7cff);
            }

            var characterIcons = new List<Image>(){unitFaceIcon ,enemyFaceIcon};
            foreach(var icon in characterIcons)
            {
                icon.color = (activate) ? ColorExtensions.ToColor(0xffffffff) : ColorExtensions.ToColor(0x000000ff);
            }

            if (!activate)
            {
                unitName.text = "？？？";
            }
        }

        private void SetIconSize()
        {
            // Example: a cell scale of 0.8 gives 0.56 / 0.8 = 0.7, so the icon's combined scale
            // stays 0.56 whatever the cell is scaled to.
            var cellScaleX = GetComponent<RectTransform>().localScale.x;
            var scaleValue = defaultWeaponAttrIconScale / cellScaleX;
            weaponAttrIcon.GetComponent<RectTransform>().localScale = new Vector3(scaleValue, scaleValue);
        }

        public void ShowDefeatStatus()
        {
            defeatRewardIcon.SetActive(true);
        }

        public void HideDefeatStatus()
        {
            defeatRewardIcon.SetActive(false);
        }

        private void SetDefeatStatus(CatalogEnemyRewardStatus status)
        {
            switch(status)
            {
                case CatalogEnemyRewardStatus.UnAchieve:
                    defeatRewardIcon.SetActive(false);
                    break;

                case CatalogEnemyRewardStatus.Achieve:
                    defeatRewardIcon.sprite = enemyRewardAchieveImage;
                    defeatRewardIcon.SetActive(true);
                    break;

                case CatalogEnemyRewardStatus.Complete:
                    defeatRewardIcon.sprite = enemyRewardCompleteImage;
                    defeatRewardIcon.SetActive(true);
                    break;

                // Any other status value leaves the badge's sprite and visibility as they were.
                default:
                    break;
            }

        }
    }
}
