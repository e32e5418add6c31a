/*
 * Shows the player's charge-point total in the header. A detail button opens a confirm window that
 * splits the total into free and paid points, and a buy button fetches the IAP package list and
 * opens the product window.
 */
using UnityEngine;
using UnityEngine.UI;
using Shared;
using Shared.Modal;
using Core.VO;
using Scenes;

namespace Core
{
    /// <summary>
    /// 神力石表示View
    /// </summary>
    public class HeaderPowerView : BaseScript
    {
        [SerializeField] private Number num;
        [SerializeField] private Button detailButton;
        [SerializeField] private Button buyButton;

        private const string URL_CHARGE = "/charge";

        public void Init()
        {
            // Only the detail button is wired here; OnClickBuyButton is public, and this class
            // adds no listener for it.
            detailButton.SetListener(OnClickDetailButton);
        }

        /// <summary>
        /// 表示する
        /// </summary>
        public void Show()
        {
            // チャージポイントを表示
            num.SetNum(App.core.player.charge_point.Point);

            // 購入ボタンの活性状態
            if (!App.core.player.IsTutorialFinished)
            {
                // チュートリアル中は購入ボタンを押せなくする
                buyButton.SetInteractable(false);
            }
            else
            {
                buyButton.SetInteractable(true);
            }

            // 表示
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// 非表示にする
        /// </summary>
        public void Hide()
        {
            this.gameObject.SetActive(false);
        }

        /// <summary>
        /// 詳細ボタン押下時の処理
        /// </summary>
        public void OnClickDetailButton()
        {
            // The {value,8} format right-aligns each count in an eight-character field, so the two
            // lines line up.
            int freePoint = App.core.player.charge_point.free_point;
            int paidPoint = App.core.player.charge_point.paid_point;

            // ConfirmWindowのオープン
            App.layer.modal.OpenConfirmWindow("所持神力石内訳",
                                              $"神力石(無償)：{freePoint,8}\n神力石(有償)：{paidPoint,8}",
                                              w => w.Close());
        }

        /// <summary>
        /// 神力石購入ボタン押下時
        /// </summary>
        public void OnClickBuyButton()
        {
            // モーダル操作禁止
            App.layer.modal.ShowBlankModal(null);
            // The loading display is shown with a 1.4 argument alongside the blank modal; on
            // failure, BaseScene.ShowError handles the error.
            App.layer.modal.ShowLoading(1.4f);

            // リストを取得しに行く
            App.proxy.iap.PackageList().
            Done(vo => {
                App.layer.modal.OpenPaymentProductListWindow(vo);
            })
            .Catch(BaseScene.ShowError);
        }
    }
}
