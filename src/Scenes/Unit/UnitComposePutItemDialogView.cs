/*
 * Drives the dialog where a player chooses how many of one experience item to feed a unit and
 * previews the outcome. Init wires the buttons and slider and passes the unit data on to
 * UnitComposePutUnitExpView. PutItem then loads an item and starts the count at 1. Every count
 * change goes through SendExp, whether it comes from the minus and plus buttons or from the
 * slider. SendExp recomputes the total experience, pushes it to the exp view and re-evaluates
 * which buttons can be used. The exp view projects the resulting level, and this dialog reads it
 * back to stop the count at the unit's maximum level.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Purchasing;
using UnityEngine.Events;
using Core;
using Core.VO;

namespace Scenes.Unit
{
    public class UnitComposePutItemDialogView : BaseScript
    {
        [SerializeField] Button modalButton;
        [SerializeField] Button cancelButton;

        [SerializeField] Scenes.Item.ItemCellView itemCellView;
        [SerializeField] UnitComposePutUnitExpView putUnitExpView;
        [SerializeField] Text itemName;
        [SerializeField] Text itemDescription;
        [SerializeField] Shared.Number itemSelectedNum;
        [SerializeField] Image slash;
        [SerializeField] Shared.Number itemMaxNum;

        [SerializeField] Button minusButton;
        [SerializeField] Button plusButton;
        [SerializeField] Slider NumBar;

        UnitVO unitVO;
        ItemVO itemVO;
        SceneAssets assets;

        /// <summary>
        /// Per-attribute bonus ratios. UnitExpEnhancement reads them and CalcExp adds them to the
        /// base multiplier.
        /// </summary>
        UnitExpEnhancementsVO unitExpEnhancements;

        /// <summary>
        /// Number of items selected. PutItem starts it at 1, and OnPressMinus, OnPressPlus and
        /// OnValueChanged change it.
        /// </summary>
        int currentNum = 0;

        /// <summary>
        /// This is the projected level after the current selection, as last computed by the exp
        /// view, not the unit's stored level.
        /// </summary>
        public int currentLevel => putUnitExpView.currentLevel;

        /// <summary>
        /// The quantity controls stay disabled until PutItem loads an item. The dialog ends up
        /// hidden and must be opened with Show.
        /// </summary>
        public void Init(UnitShowComposeResVO vo, SceneAssets assets, UnityAction OnClickShowConfirmButton, UnitExpEnhancementsVO unitExpEnahncements)
        {
            unitVO = vo.unit;
            this.assets = assets;
            unitExpEnhancements = unitExpEnahncements;
            minusButton.interactable = false;
            plusButton.interactable = false;
            NumBar.interactable = false;

            RemoveItem();
            putUnitExpView.Init(vo, OnClickShowConfirmButton);


            minusButton.SetListener(OnPressMinus);
            plusButton.SetListener(OnPressPlus);
            NumBar.onValueChanged.AddListener(OnValueChanged);

            modalButton.SetListener(Hide);
            cancelButton.SetListener(Hide);
            Hide();
        }

        public void UpdateUnitVO(UnitVO unitVO)
        {
            this.unitVO = unitVO;
            this.putUnitExpView.UpdateUnitVO(unitVO);
        }

        public void Reset()
        {
            RemoveItem();
            putUnitExpView.ResetExp();
            putUnitExpView.RemoveUnit();
        }

        public void PutItem(ItemVO itemVO)
        {
            this.itemVO = itemVO;

            itemCellView.SetActive(true);
            itemCellView.SetData(itemVO, assets.Find<Sprite>(itemVO.icon_path), false);

            // The bonus marker is shown only when the attributes are equal. The bonus CalcExp
            // actually applies depends on a separate pairing of attribute and item type.
            if (unitVO.attribute_type == itemVO.attribute_type)
            {
                itemCellView.ShowEXPBonus();
            }
            else
            {
                itemCellView.HideEXPBonus();
            }

            itemName.text = itemVO.name;
            itemDescription.text = itemVO.description;

            putUnitExpView.ResetExp();
            // The count is reset to 1 and SendExp runs before the slider is touched. If the slider
            // then changes to 1, OnValueChanged finds num equal to currentNum and returns early.
            currentNum = 1;
            this.SendExp();

            slash.SetActive(true);
            itemMaxNum.SetNum(itemVO.num, 0x323232FFu);

            NumBar.value = 1;
            NumBar.maxValue = itemVO.num;
            NumBar.interactable = true;

            // PutUnit fills the "from" stats and re-runs the projection using the experience
            // SendExp has just set.
            putUnitExpView.PutUnit();
        }

        public void RemoveItem()
        {
            itemCellView.Clear();
            itemCellView.Default();
            itemCellView.SetActive(false);
            itemName.text = string.Empty;
            itemDescription.text = string.Empty;

            itemSelectedNum.Reset();

            slash.SetActive(false);
            itemMaxNum.Reset();

            minusButton.interactable = false;
            plusButton.interactable = false;
            // Listeners are detached while the value is reset, so the reset does not run
            // OnValueChanged and SendExp when no item is loaded.
            NumBar.onValueChanged.RemoveAllListeners();
            NumBar.value = 1;
            NumBar.onValueChanged.AddListener(OnValueChanged);
            NumBar.interactable = false;
        }

        public int GetNum { get => currentNum; }

        void OnPressMinus()
        {
            // The count is not clamped here. ToggleButtons disables minus once the count reaches
            // 1.
            currentNum--;
            NumBar.value = currentNum;
            SendExp();
        }

        void OnPressPlus()
        {
            currentNum++;
            NumBar.value = currentNum;
            SendExp();
        }

        /// <summary>
        /// Moving the slider down sets the count directly. Moving it up replays counts from 1
        /// upward, recomputing experience each step, and stops at the first count whose projected
        /// level reaches max. The slider then snaps back to that count, and the snap re-enters this
        /// handler but returns at the equality check. Example: dragging to 10 when 4 items already
        /// reach max leaves the count at 4.
        /// </summary>
        void OnValueChanged(float num)
        {
            if (num == currentNum)
            {
                return;
            }
            if (num < currentNum)
            {
                currentNum = (int)num;
                SendExp();
            }
            if (num > currentNum)
            {
                for (int i = 1; i <= num; i++)
                {
                    currentNum = i;
                    SendExp();
                    if (putUnitExpView.IsMaxLevel()) {
                        NumBar.value = i;
                        break;
                    }
                }
            }
        }

        void SendExp()
        {
            itemSelectedNum.SetNum(currentNum, 0x323232FFu);
            putUnitExpView.ChangeExp(CalcExp());
            this.ToggleButtons();
        }

        /// <summary>
        /// Minus needs more than one item selected. Plus turns off once the count reaches the owned
        /// quantity or the projected level is at max.
        /// </summary>
        void ToggleButtons()
        {
            if (currentNum > 1)
            {
                minusButton.interactable = true;
            }
            else
            {
                minusButton.interactable = false;
            }

            if (currentNum >= itemVO.num || putUnitExpView.IsMaxLevel())
            {
                plusButton.interactable = false;
            }
            else
            {
                plusButton.interactable = true;
            }
        }

        /// <summary>
        /// The item value is scaled by 1 plus the unit's enhancement ratio, plus 0.2 when the item
        /// type matches the unit's attribute (Red–Rock, Blue–Scissors, Green–Paper). The per-item
        /// value is rounded before multiplying by the count. Example: value 100, ratio 0.1,
        /// matching type, 3 items gives 100×1.3 = 130, then 130×3 = 390. A non-matching type gives
        /// 110×3 = 330.
        /// </summary>
        int CalcExp()
        {
            float attrBonus = 0.2f;
            float unitBonus = UnitExpEnhancement(unitVO.attribute_type);

            var value = itemVO.value * (1.0f + unitBonus);
            switch (unitVO.attribute_type) {
            case AttrType.Red:
                if (itemVO.item_type == ItemType.UnitExpRock) {
                    value = itemVO.value * (1.0f + attrBonus + unitBonus);
                }
                break;
            case AttrType.Blue:
                if (itemVO.item_type == ItemType.UnitExpScissors) {
                    value = itemVO.value * (1.0f + attrBonus + unitBonus);
                }
                break;
            case AttrType.Green:
                if (itemVO.item_type == ItemType.UnitExpPaper) {
                    value = itemVO.value * (1.0f + attrBonus + unitBonus);
                }
                break;
            }
            return (int)Math.Round(value) * currentNum;
        }

        /// <summary>
        /// Returns the ratio for Red, Blue or Green, and 0 for any other attribute.
        /// </summary>
        public float UnitExpEnhancement(AttrType attrType)
        {
            switch(attrType)
            {
                case AttrType.Red:
                    Debug.Log(unitExpEnhancements.red_exp_up_ratio.ToString());
                    return unitExpEnhancements.red_exp_up_ratio;
                case AttrType.Blue:
                    Debug.Log(unitExpEnhancements.blue_exp_up_ratio.ToString());
                    return unitExpEnhancements.blue_exp_up_ratio;
                case AttrType.Green:
                    Debug.Log(unitExpEnhancements.green_exp_up_ratio.ToString());
                    return unitExpEnhancements.green_exp_up_ratio;
            }
            return 0;
        }

        public void Show() { gameObject.SetActive(true); }
        public void Hide() { gameObject.SetActive(false); }
    }
}
