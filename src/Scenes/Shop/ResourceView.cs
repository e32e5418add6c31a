/*
 * Shows what a shop item costs in one of three currencies. ShowPrice picks which cost group is
 * visible from the item's currency type. ShowNeedNum fills in the amounts for a chosen quantity
 * and marks each with one color when the player has enough and another when not, then calls
 * onFinish. Both switches leave the view unchanged for any other currency type, though ShowNeedNum
 * still calls onFinish.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class ResourceView : BaseScript
    {
        [SerializeField]
        protected GameObject needMoneyGroup;
        [SerializeField]
        protected GameObject bronze;
        [SerializeField]
        protected GameObject silver;
        [SerializeField]
        protected GameObject gold;
        [SerializeField]
        protected GameObject needItemGroup;
        [SerializeField]
        protected List<GameObject> needItems;
        [SerializeField]
        protected GameObject needChargePointGroup;
        [SerializeField]
        protected GameObject chargePoint;
        [SerializeField]
        protected GameObject paidChargePoint;
                
        [SerializeField]
        protected Text paidChargePointText;

        public void ShowPrice(ShopItemInfo itemData)
        {
            // For a matched type, exactly one of the three groups stays active.
            switch (itemData.currencyType) {
                case ShopVO.CurrencyType.Currency:
                    needMoneyGroup.SetActive(true);
                    needItemGroup.SetActive(false);
                    needChargePointGroup.SetActive(false);
                    break;
                case ShopVO.CurrencyType.Item:
                    needMoneyGroup.SetActive(false);
                    needItemGroup.SetActive(true);
                    needChargePointGroup.SetActive(false);
                    break;
                case ShopVO.CurrencyType.ChargePoint:
                    needMoneyGroup.SetActive(false);
                    needItemGroup.SetActive(false);
                    needChargePointGroup.SetActive(true);
                    break;
            }
        }

        public void ShowNeedNum(ShopItemInfo itemData, int num, System.Action onFinish = null)
        {
            // ToColor turns each 32-bit value into a Color32; the first marks affordable amounts
            // and the second marks the rest.
            Color32 enoughMoneyColor = 0xffffffff.ToColor();
            Color32 notEnoughMoneyColor = 0xf13333ff.ToColor();
            
            switch (itemData.currencyType)
            {
                case ShopVO.CurrencyType.Currency:
                    var bronzeText = bronze.FindDeep<Text>("NeedNum");
                    // Amounts are the per-unit cost times the quantity, so a bronze cost of 20
                    // bought 3 times shows "60".
                    bronzeText.text = (itemData.shopItem.bronze * num).ToString();
                    bronzeText.color = itemData.IsEnoughBronze(num)
                        ? enoughMoneyColor
                        : notEnoughMoneyColor;
                    var silverText = silver.FindDeep<Text>("NeedNum");
                    silverText.text = (itemData.shopItem.silver * num).ToString();
                    silverText.color = itemData.IsEnoughSilver(num)
                        ? enoughMoneyColor
                        : notEnoughMoneyColor;
                    var goldText = gold.FindDeep<Text>("NeedNum");
                    goldText.text = (itemData.shopItem.gold * num).ToString();
                    goldText.color = itemData.IsEnoughGold(num)
                        ? enoughMoneyColor
                        : notEnoughMoneyColor;
                    break;
                
                case ShopVO.CurrencyType.Item:
                    // There are four fixed item slots, so needItems must hold at least four
                    // objects. With two required items, slots 0 and 1 are shown and slots 2 and 3
                    // are hidden.
                    for (int i = 0; i < 4; i++) {
                        if (i < itemData.hasItems.Count) {
                            needItems[i].SetActive(true);
                            var image = needItems[i].FindDeep<Image>("Icon");
                            // The icon comes from the item's own asset store, so it is null if
                            // that sprite was not loaded.
                            image.sprite = itemData.assets.Find<Sprite>(itemData.hasItems[i].icon_path);
                            var needItemText = needItems[i].FindDeep<Text>("NeedNum");
                            if (i < itemData.hasItems.Count) {
                                // The cost and the stock check use the same index i into item_nums
                                // and hasItems, so the two lists must line up.
                                needItemText.text = (itemData.shopItem.item_nums[i] * num).ToString();
                                needItemText.color = itemData.IsEnoughItem(i, num)
                                    ? enoughMoneyColor
                                    : notEnoughMoneyColor;
                            } else {
                                needItemText.text = "0";
                            }
                        } else {
                            needItems[i].SetActive(false);
                        }
                    }
                    break;

                case ShopVO.CurrencyType.ChargePoint:
                    // チャージストーン優先（charge_point_numがあれば表示）、否則ペイドチャージストーン
                    if (itemData.shopItem.charge_point_num > 0) {
                        var chargePointText = chargePoint.FindDeep<Text>("NeedNum");
                        chargePointText.text = (itemData.shopItem.charge_point_num * num).ToString();
                        chargePointText.color = itemData.IsEnoughChargePoint(num)
                            ? enoughMoneyColor
                            : notEnoughMoneyColor;
                        chargePoint.SetActive(true);
                        paidChargePoint.SetActive(false);
                        // Here the name refers to the field, because the local variable of the
                        // same name is scoped to the else block.
                        paidChargePointText.SetActive(false);
                    } else {
                        var paidChargePointText = paidChargePoint.FindDeep<Text>("NeedNum");
                        paidChargePointText.text = (itemData.shopItem.paid_charge_point_num * num).ToString();
                        paidChargePointText.color = itemData.IsEnoughPaidChargePoint(num)
                            ? enoughMoneyColor
                            : notEnoughMoneyColor;
                        chargePoint.SetActive(false);
                        paidChargePoint.SetActive(true);
                        // "this." is needed because the local variable declared above shadows the
                        // field.
                        this.paidChargePointText.SetActive(true);
                    }
                    break;
            }
            // Runs after the texts and colors are set, so the caller can base its own state on the
            // same quantity.
            if (onFinish != null) onFinish();
        }

    }
}
