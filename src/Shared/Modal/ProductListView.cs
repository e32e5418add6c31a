/*
 * Product list inside the purchase window. Init builds one PaymentProductCell per package, wires
 * the close, legal notice and history buttons, and hands the packages to the IAP manager with
 * OnFailed and AddPayment. overageFlg and monthlyPrice are shared by every cell:
 * SetAgeVerificationRes and AddPayment change them and re-run each cell's check, and
 * SetWarningText shows the remaining monthly allowance. A selected product goes through the
 * charge-point notice, a server availability check and then the IAP purchase.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Scenes;

namespace Shared.Modal
{
    public class ProductListView : BaseScript
    {
        [SerializeField]
        private GameObject productList;

        [SerializeField]
        private Button closeButton;

        [SerializeField]
        private GameObject productCellPrefab;

        [SerializeField]
        private Text warningText;
        [SerializeField]
        private Button tradeButton;
        [SerializeField]
        private Button historyButton;

        private List<PaymentProductCell> cells;

        private Action onClose;

        private Jalriren.IAP.IAPManager iapManager;
        private const string URL_TRADE = "/trade";
        /// <summary>
        /// These defaults count as unrestricted until age verification data arrives, so all
        /// products start selectable.
        /// </summary>
        private bool overageFlg = true;
        private int monthlyPrice = 10000;

        public void Init(PackageListResVO vo, Action onClose, Jalriren.IAP.IAPManager iapManager)
        {
            this.onClose = onClose;
            this.iapManager = iapManager;

            //保護者状態と今月購入済みのポイントの反映
            if (vo.age_verification_flg)
            {
                overageFlg = vo.overage_flg;
                monthlyPrice = vo.monthly_price;
                SetWarningText();
            }

            //閉じる
            closeButton.SetListener(() => onClose());

            //特商法表記
            tradeButton.SetListener(() =>
            {
                var url = ServerConfig.Instance.siteHost + URL_TRADE;
                App.OpenURL(url);
            });

            //購入履歴
            historyButton.SetListener(() =>
            {
                App.layer.modal.OpenPaymentHistoriesWindow();
            });

            //リスト生成
            productList.RemoveAll();
            // cells stays null until this point, so SetAgeVerificationRes and AddPayment must not
            // run before Init.
            this.cells = new List<PaymentProductCell>();
            foreach (var dto in vo.packages)
            {
                var cell = productList.AddPrefab<PaymentProductCell>(productCellPrefab);
                cells.Add(cell);
                cell.Init(
                    dto,
                    (package) => OnSelectProduct(package),
                    overageFlg,
                    monthlyPrice
                );
            }

            iapManager.Init(vo.packages, OnFailed, AddPayment);
        }

        /// <summary>
        /// 商品を選択頭の対応をまとめた処理
        /// </summary>
        /// <param name="package"></param>
        public void OnSelectProduct(PackageMasterVO package)
        {
            // The notice window callbacks may receive null, hence the checks; only the first
            // callback goes on to buy.
            App.layer.modal.OpenChargePointReceiveNoticeWindowIfNeeded(
                (w) =>
                {
                    if (w != null) w.Close();
                    BuyProduct(package);
                },
                (w) =>
                {
                    if (w != null) w.Close();
                },
                true
            );
        }

        /// <summary>
        /// 商品強調オブジェクトのメソッドをプロクシーに整理した処理。
        /// </summary>
        /// <param name="package"></param>
        /// <returns></returns>
        public void BuyProduct(PackageMasterVO package)
        {
            //選択
            App.proxy.iap.CheckProduct(package).Done((vo) =>
            {
                // Unavailable products show the server's message in a confirm window instead of
                // starting payment; request errors go to BaseScene.ShowError.
                if (vo.available_flg)
                {
                    //決済
                    iapManager.Buy(package, () =>
                    {
                        Debug.Log("success");
                    }, (str) =>
                    {
                        Debug.LogError("failed: " + str);
                    });
                }
                else
                {
                    App.layer.modal.OpenConfirmWindow("エラー", vo.message, (ConfirmWindow w) =>
                    {
                        w.Close();
                    });
                }
            }).Catch(BaseScene.ShowError);
        }

        //年齢認証
        public void SetAgeVerificationRes(AgeVerificationResVO vo)
        {
            overageFlg = vo.overage_flg;
            monthlyPrice = vo.monthly_price;
            SetWarningText();

            foreach (var cell in cells)
            {
                if (cell != null)
                {
                    cell.SetAgeVerificationRes(overageFlg, monthlyPrice);
                }
            }
        }

        /// <summary>
        /// Adds the package price to the month's total and re-checks every cell. Example: 8000
        /// spent plus a 1200 package gives 9200, leaving 800 shown, so without consent any package
        /// over 800 yen is disabled.
        /// </summary>
        private void AddPayment(PackageMasterVO package)
        {
            monthlyPrice += package.price;
            SetWarningText();

            foreach (var cell in cells)
            {
                if (cell != null)
                {
                    cell.SetAgeVerificationRes(overageFlg, monthlyPrice);
                }
            }
        }

        //追加の注意テキストの表示を制御
        private void SetWarningText()
        {
            // Null-checked so a prefab without the warning label still works; with consent the
            // label is hidden and emptied.
            if (warningText != null)
            {
                warningText.SetActive(!overageFlg);
                warningText.text = overageFlg ? string.Empty : string.Format("今月の残り神力石購入額: ￥{0}", 10000 - monthlyPrice);
            }
        }

        /// <summary>
        /// 購入エラーの時の処理。現時点はモーダルを閉じるだけ。
        /// </summary>
        public void OnFailed()
        {
            // Closes the whole purchase window through the callback given to Init.
            onClose();
        }

        public void Show()
        {
            SetActive(true);
        }

        public void Hide()
        {
            SetActive(false);
        }

        public override void Dispose()
        {
            this.cells.Clear();
        }
    }
}
