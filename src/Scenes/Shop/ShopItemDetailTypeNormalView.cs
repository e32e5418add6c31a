/*
 * Detail view for a normal shop item, where the player picks a quantity with a slider and plus and
 * minus buttons. Any change to the slider value runs ChangeNum. ChangeNum refreshes the cost
 * display, the shown number and which buttons are enabled.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class ShopItemDetailTypeNormalView : ShopItemDetailTypeView
    {
        [SerializeField]
        private Slider slider;
        [SerializeField]
        private Button plusButton;
        [SerializeField]
        private Button minusButton;
        [SerializeField]
        private Text selectedNum;
        [SerializeField]
        private Text additionalDescription;
        [SerializeField]
        private Image itemCellFrame;
        [SerializeField]
        private Sprite normalFlame;
        [SerializeField]
        private Sprite dailySpecialFlame;
        
        protected override void ShowContents()
        {
            description.text = itemData.shopItem.description;
            additionalDescription.text = itemData.shopItem.additional_description;
            slider.onValueChanged.AddListener(_ => {
                ChangeNum();
            });
            var maxValue = itemData.MaxNum();
            // The quantity is capped at 999. A MaxNum of 1500 gives a range of 1 to 999, and a
            // MaxNum of 0 pins the slider at 0.
            maxValue = maxValue > 999 ? 999 : maxValue;
            slider.maxValue = maxValue;
            slider.minValue = maxValue > 0 ? 1 : 0;
            slider.value = maxValue > 0 ? 1 : 0;
            plusButton.SetListener(IncreaseNum);
            minusButton.SetListener(DecreaseNum);
            // Called directly so the display is filled even when the value assignment above did
            // not change the slider.
            ChangeNum();
            
            // 日替わり商品枠の表示
            ShowDailySpecialFrame();
        }

        protected override int GetNum() { return (int)slider.value; }

        void ChangeNum()
        {
            var num = GetNum();
            resourceView.ShowNeedNum(itemData, num, () => {
                // The purchase button is set inside the callback, after ResourceView has shown the
                // cost for this quantity.
                purchaseButton.SetInteractable(itemData.IsEnough(num));
            });
            selectedNum.text = num.ToString();
            plusButton.SetInteractable(num < (int)slider.maxValue);
            minusButton.SetInteractable(num >= 1);
        }
        
        void IncreaseNum()
        {
            // Changing the value raises onValueChanged, so ChangeNum runs; the slider keeps the
            // value inside its range.
            slider.value++;
        }
        
        void DecreaseNum()
        {
            slider.value--;
        }
        
        // 日替わり商品枠の表示
        void ShowDailySpecialFrame()
        {
            if (itemData.shopItem.special_flg) {
                itemCellFrame.sprite = dailySpecialFlame;
            } else {
                itemCellFrame.sprite = normalFlame;
            }
        }
        
    } 
}
