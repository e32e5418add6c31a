/*
 * Drives the shop's top bar, which shows one of three panels of the player's holdings: gold,
 * silver and bronze counts, up to four event item counts with icons, or the charge point balance.
 * UpdateOwnedResourcesFor picks the panel from the shop's currency type, fills it and shows it.
 * Each Show method leaves exactly one panel active, and HideAll hides all three. Init must run
 * first because it stores the asset set that event item icons are loaded from.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Linq;
using UniRx;
using System.Collections.Generic;
using Core;
using Core.VO;

namespace Scenes.Shop {
    public class ShopTopContentsView : BaseScript
    {
        [SerializeField]
        private GameObject currencyPoint;
        [SerializeField]
        private Image bronze;
        [SerializeField]
        private Image silver;
        [SerializeField]
        private Image gold;

        [SerializeField]
        private GameObject eventItem;
        /// <summary>
        /// Slots filled by UpdateEventItem. It indexes 0 to 3, so the list needs at least four
        /// entries.
        /// </summary>
        [SerializeField]
        private List<Image> eventItems;


        [SerializeField]
        private GameObject chargePoint;
        [SerializeField]
        private Button chargeButton;

        private SceneAssets assets;

        const string URL_CHARGE = "/charge";

        /// <summary>
        /// Hides the currency and event panels and leaves the charge panel as it is.
        /// </summary>
        public void Init(SceneAssets assets)
        {
            this.assets = assets;
            currencyPoint.SetActive(false);
            eventItem.SetActive(false);
        }

        /// <summary>
        /// Each of the three images holds a child Text named "Text" that gets its count. The
        /// panel's visibility is not changed here.
        /// </summary>
        public void UpdateCurrencyPoint(CurrencyVO vo)
        {
            gold.gameObject.FindDeep<Text>("Text").text = vo.gold.ToString();
            silver.gameObject.FindDeep<Text>("Text").text = vo.silver.ToString();
            bronze.gameObject.FindDeep<Text>("Text").text = vo.bronze.ToString();
        }

        public void UpdateEventItem(List<ItemVO> items)
        {
            // Slot i shows item i when there is one and is hidden otherwise. For example, two
            // items fill slots 0 and 1 and hide slots 2 and 3. An empty list hides all four, and
            // items past the fourth are not shown.
            for (var i = 0; i < 4; i++)
            {
                if ( i < items.Count )
                {
                    eventItems[i].gameObject.SetActive(true);
                    eventItems[i].gameObject.FindDeep<Image> ("Icon").sprite = assets.Find<Sprite>(items[i].icon_path);
                    eventItems[i].gameObject.FindDeep<Text>("Text").text = items[i].num.ToString();
                }
                else
                {
                    eventItems[i].gameObject.SetActive(false);
                }
            }
        }

        public void UpdateOwnedResourcesFor(Core.VO.ShopVO shopVO, ShopVO.CurrencyType currencyType = ShopVO.CurrencyType.None)
        {
            ShopVO.CurrencyType targetCurrencyType = shopVO.currency_type;
            // A non-None argument overrides the shop's own currency type, so a caller can show a
            // different panel for the same shop data.
            if (currencyType != ShopVO.CurrencyType.None)
            {
                targetCurrencyType = currencyType;
            }

            // Types with no case, such as None, leave the panels untouched.
            switch (targetCurrencyType)
            {
                case ShopVO.CurrencyType.Item:
                {
                    UpdateEventItem(shopVO.has_items);
                    ShowEventItem();
                    break;
                }
                // Currency and DailyShop share the gold, silver and bronze panel.
                case ShopVO.CurrencyType.Currency:
                case ShopVO.CurrencyType.DailyShop:
                {
                    UpdateCurrencyPoint(shopVO.currencies);
                    ShowCurrencyPoint();
                    break;
                }
                case ShopVO.CurrencyType.ChargePoint:
                {
                    // The shop's value is stored on the shared player object first, because
                    // UpdateChargePoint reads it from there and not from shopVO.
                    App.core.player.charge_point = shopVO.charge_point;
                    UpdateChargePoint();
                    ShowChargePoint();
                    break;
                }
            }
        }

        /// <summary>
        /// Reads the balance from App.core.player, so it also reflects charge points set elsewhere.
        /// The paid part is drawn in size 20 rich text after the 有償 label.
        /// </summary>
        public void UpdateChargePoint()
        {
            chargePoint.gameObject.FindDeep<Text>("Text")
                .text = $"{App.core.player.charge_point.Point} (有償: <size=20>{App.core.player.charge_point.paid_point}</size>)";
        }

        public void ShowCurrencyPoint()
        {
            currencyPoint.SetActive(true);
            eventItem.SetActive(false);
            chargePoint.SetActive(false);
        }

        public void ShowEventItem()
        {
            currencyPoint.SetActive(false);
            eventItem.SetActive(true);
            chargePoint.SetActive(false);
        }

        public void ShowChargePoint()
        {
            currencyPoint.SetActive(false);
            eventItem.SetActive(false);
            chargePoint.SetActive(true);
        }

        public void HideAll()
        {
            currencyPoint.SetActive(false);
            eventItem.SetActive(false);
            chargePoint.SetActive(false);
        }

        /// <summary>
        /// Blocks input with a blank modal and a loading indicator, then requests the package list.
        /// On success, the payment product window opens with the result. A failure goes to
        /// BaseScene.ShowError.
        /// </summary>
        public void OnClickChargeButton()
        {
            App.layer.modal.ShowBlankModal(null);
            App.layer.modal.ShowLoading(1.4f);

            App.proxy.iap.PackageList()
                .Done(vo =>
                {
                    App.layer.modal.OpenPaymentProductListWindow(vo);
                })
                .Catch(BaseScene.ShowError);
        }
    }
}
