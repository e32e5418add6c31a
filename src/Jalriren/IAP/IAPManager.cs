/*
 * Drives Unity IAP for consumable packages. Init stores the package list and callbacks and
 * registers each product ID with the store, which then calls OnInitialized or OnInitializeFailed.
 * Buy records a PurchaseData in the pending list and starts the store purchase. The store then
 * calls ProcessPurchase or OnPurchaseFailed, and each matches the event to a pending entry.
 * ProcessPurchase returns Pending and hands the purchase to a server proxy, whose result returns
 * to OnPurchased; ConfirmPendingPurchase is called only there. Blank and loading overlays block
 * input during each step, and ShowError hides them on failure.
 */
using UnityEngine;
using System;
using System.Linq;
using System.Collections.Generic;
using Core.VO;
using UnityEngine.Purchasing;

namespace Jalriren.IAP
{
    public class IAPManager : MonoBehaviour, IStoreListener
    {
        // オブジェクト取得用メソッド
        public static IAPManager GetIAPManager()
        {
            // The manager is found by the GameObject name "IAPManager"; null is returned, with a
            // warning, if either the object or the component is missing.
            GameObject go = GameObject.Find("IAPManager");
            IAPManager manager = null;
            if (go != null)
            {
                manager = go.GetComponent<IAPManager>();
            }
            if (manager == null)
            {
                Debug.LogWarning("[IAP Window] could not find IAPManager");
            }
            return manager;
        }

        // インターネット接続チェック
        bool HasNetworkConnection()
        {
            // Only NotReachable counts as offline; any carrier or local network connection returns
            // true.
            if (Application.internetReachability == NetworkReachability.NotReachable)
            {
                return false;
            }
            return true;
        }

        // ストア参照用IStoreController
        private IStoreController m_StoreController;

        // ストア参照用IExtensionProvider
        private IExtensionProvider m_StoreExtensionProvider;

        /// <summary>
        /// Purchases started through Buy that are still in progress; entries are removed on store
        /// failure or when the server reports Distributed or Complete.
        /// </summary>
        private List<PurchaseData> _purchases;

        /// <summary>
        /// Counts resends of the server request for the current purchase; Buy resets it to 0.
        /// </summary>
        private int retryCount = 0;
        private const int MAX_RETRY_COUNT = 5;

        private Action onFailed;
        private Action<PackageMasterVO> onFinish;

        public List<PackageMasterVO> packages;

        /// <summary>
        /// 初期化
        /// </summary>
        public void Init(List<PackageMasterVO> packages, Action onFailed, Action<PackageMasterVO> onFinish)
        {
            this.onFailed = onFailed;
            this.onFinish = onFinish;
            this.packages = packages;
            // Init replaces the pending list, so entries from any earlier call are dropped.
            this._purchases = new List<PurchaseData>();

            InitializePurchasing(packages);
        }

        // 初期化メソッド
        public void InitializePurchasing(List<PackageMasterVO> packages)
        {
            // The blank modal blocks input until OnInitialized hides it, or until ShowError hides
            // it after a failure.
            Core.App.layer.modal.ShowBlankModal();
            
            // ビルダーを定義
            var builder = ConfigurationBuilder.Instance(StandardPurchasingModule.Instance());

            // IDs.Addは、IDが複数リストアップされている場合を指す
            IDs ids = new IDs();
            foreach (var package in packages) 
            {
                string productId = package.product_id;
                ids.Add(productId, new string[] { productId });
                
                //製品とリスナーの登録
                builder.AddProduct(productId, ProductType.Consumable, ids);
            }

            // 購入プロセス登録
            UnityPurchasing.Initialize(this, builder);
        }

        // 初期化判定
        bool IsInitialized()
        {
            // Both references are set together in OnInitialized, so a null in either means
            // initialization has not succeeded.
            return m_StoreController != null && m_StoreExtensionProvider != null;
        }

        /// <summary>
        /// 初期化完了処理
        /// </summary>
        public void OnInitialized(IStoreController controller, IExtensionProvider extensions)
        {
            this.m_StoreController = controller;
            this.m_StoreExtensionProvider = extensions;
            
            Core.App.layer.modal.HideBlankModal();
        }

        /// <summary>
        /// 初期化失敗処理
        /// </summary>
        public void OnInitializeFailed(InitializationFailureReason error)
        {

            ShowError(new Exception(error.ToString()), "初期化に失敗しました。");
        }

        /// <summary>
        /// 購入処理
        /// </summary>
        /// <param name="vo">購入対象パッケージ</param>
        public void Buy(PackageMasterVO vo, Action successCallback, Action<string> failCallback)
        {
            retryCount = 0;
            var purchase = new PurchaseData();
            purchase.vo = vo;
            purchase.successCallback = successCallback;
            purchase.failCallback = failCallback;
            BuyProductID(purchase);
        }
        void BuyProductID(PurchaseData purchase)
        {
            Core.App.layer.modal.ShowBlankModal();
            Core.App.layer.modal.ShowLoading();

            // If not initialized, ShowError hides the overlays just shown and nothing is added to
            // the pending list.
            if (!IsInitialized())
            {
                ShowError(new Exception("初期化が完了していません。"), "エラー");
                return;
            }
                
            try
            {
                // IDを使って購入対象の商品を取得
                UnityEngine.Purchasing.Product product = m_StoreController.products.WithID(purchase.vo.product_id);

                // 購入対象商品の取得結果がOKかつ購入可能なら
                if (product != null && product.availableToPurchase)
                {
                    
                    purchase.product = product;
                    // The entry gets its product and is added before InitiatePurchase, because the
                    // store callbacks locate it through product definition or transaction ID.
                    _purchases.Add(purchase);
                    
                    // 購入処理開始
                    m_StoreController.InitiatePurchase(product);
                    Debug.LogFormat("IAPManager.BuyProductID _purchases: {0}", string.Join(",", _purchases.Select(p => p.product.definition.id).ToArray()));

                }
                // Purchasing初期化済みだけど購入対象商品ないよとか、購入できない設定になっているなどの場合
                else
                {
                    ShowError(new Exception("商品が見つかりません。"), "エラー");
                }
            }
            // 購入処理がうまくできませんでした
            catch (Exception e)
            {
                ShowError(e, "エラー");
            }
        }

        /// <summary>
        /// 購入結果を受け取る処理
        /// 失敗、成功関わらず購入結果はすべてこの処理に降ってくる
        /// </summary>
        public PurchaseProcessingResult ProcessPurchase(PurchaseEventArgs args)
        {

            Product product = args.purchasedProduct;
            Debug.LogFormat("IAPManager.ProcessPurchase _purchases: {0}", string.Join(",", _purchases.Select(p => p.product.definition.id).ToArray()));
            Debug.LogFormat("IAPManager.ProcessPurchase args.purchasedProduct: {0}", product.definition.id);
            
            // Find returns the first entry that matches by definition or transaction ID, so with
            // two pending buys of one product the earlier entry is used.
            var purchase =  _purchases.Find(x => x.product.definition == product.definition || x.product.transactionID == product.transactionID);
            // No match means the purchase was not started through Buy in this session, such as a
            // transaction the store delivers again after a restart. The new entry has no package
            // or callbacks, and it is sent only after the user confirms.
            if (purchase == null)
            {
                purchase = new PurchaseData();
                purchase.product = product;

                Core.App.layer.modal.OpenConfirmWindow("確認", "未送信の課金情報を送信します。", (w) =>
                {
                    Core.App.layer.modal.ShowBlankModal();
                    Core.App.layer.modal.ShowLoading();
                    Core.App.proxy.iap.Purchase(false, purchase, OnPurchased);

                    w.Close();
                });
            }
            else
            {
                Core.App.proxy.iap.Purchase(false, purchase, OnPurchased);
            }

            // Pending keeps the transaction open with the store until OnPurchased calls
            // ConfirmPendingPurchase after the server replies.
            return PurchaseProcessingResult.Pending;
        }


        /// <summary>
        /// 購入失敗
        /// 失敗原因を引数failureReasonに格納
        /// </summary>
        public void OnPurchaseFailed(Product product, PurchaseFailureReason failureReason)
        {
            
            Debug.LogFormat("IAPManager.OnPurchaseFailed product: {0}", product.definition.id);
            var purchase =  _purchases.Find(x => x.product.definition == product.definition || x.product.transactionID == product.transactionID);

            // The caller's fail callback runs before the entry is removed, and the error dialog is
            // shown even when no pending entry matched.
            string message = FailureReason(failureReason);

            if (purchase != null)
            {
                if (purchase.failCallback != null) purchase.failCallback(message);
                _purchases.Remove(purchase);
            }

            ShowError(new Exception(message), FailureTitle(failureReason));
        }

        string FailureReason(PurchaseFailureReason failureReason)
        {
            // Failure reasons not listed below fall through with an empty message.
            string reason = string.Empty;
            switch (failureReason)
            {
                case PurchaseFailureReason.Unknown:
                    reason = "商品の購入ができません。";
                    break;
                case PurchaseFailureReason.DuplicateTransaction:
                    reason = "購入処理中です。";
                    break;
                case PurchaseFailureReason.ProductUnavailable:
                    reason = "購入できる商品ではありません。";
                    break;
                case PurchaseFailureReason.SignatureInvalid:
                    reason = "SignatureInvalid";
                    break;
                case PurchaseFailureReason.UserCancelled:
                    reason = "購入をキャンセルしました。";
                    break;
                case PurchaseFailureReason.PaymentDeclined:
                    reason = "お支払に問題がありました。";
                    break;
                case PurchaseFailureReason.ExistingPurchasePending:
                    reason = "購入処理を行えませんでした。";
                    break;
            }
            return reason;
        }

        string FailureTitle(PurchaseFailureReason failureReason)
        {
            // Only a user cancellation gets the cancel title; every other reason is shown as an
            // error.
            return failureReason == PurchaseFailureReason.UserCancelled ? "キャンセル" : "エラー";
        }

        private void OnPurchased(PurchaseData data)
        {
            Debug.LogFormat("IAPManager.OnPurchased data.product: {0}", data.product.definition.id);
            switch (data.state)
            {
                // These states mean the server stopped partway. With retryCount starting at 0 and
                // the check being <= 5, resends are allowed at counts 0 through 5, which is six in
                // total; the seventh such result shows the restart message instead.
                case PurchaseData.STATE.ValidPackage:
                case PurchaseData.STATE.ReceiptServerError:
                case PurchaseData.STATE.ValidReceipt:
                case PurchaseData.STATE.Start:
                    if (retryCount <= MAX_RETRY_COUNT)
                    {
                        Core.App.layer.modal.OpenConfirmWindow("エラー", string.Format("再送信します。\nエラーコード：{0}", (int)data.state), (w) =>
                        {
                            Core.App.layer.modal.ShowBlankModal();
                            Core.App.layer.modal.ShowLoading();
                            retryCount++;
                            Core.App.proxy.iap.Purchase(false, data, OnPurchased);

                            w.Close();
                        });
                    }
                    else
                    {
                        Core.App.layer.modal.OpenErrorWindow("エラー", "エラーが発生しました。\nアプリの再起動後に再度、神力石購入画面に移動してください。");
                    }
                    break;

                // Distributed means the server granted the items. After CompletePurchase reports
                // back, the callbacks run, the entry is removed, and only then is the store
                // transaction confirmed, which consumes it.
                case PurchaseData.STATE.Distributed:
                    //===アイテム付与後に完了を送ることにした。完了したら消費処理する
                    Core.App.proxy.iap.CompletePurchase(data, () =>
                    {
                        if (data.successCallback != null) data.successCallback();
                        onFinish(data.vo);
                        _purchases.Remove(data);
                        m_StoreController.ConfirmPendingPurchase(data.product);

                        Core.App.layer.modal.OpenConfirmWindow("購入完了", string.Format("{0}の購入が完了しました。", data.vo.name), (w) =>
                        {
                            w.Close();
                        });
                        AppsFlyerManager.trackPurchase(data);
                    });
                    break;

                // Complete means the server had already finished this purchase, so it is confirmed
                // locally without calling onFinish.
                case PurchaseData.STATE.Complete:
                    if (data.successCallback != null) data.successCallback();
                    _purchases.Remove(data);
                    m_StoreController.ConfirmPendingPurchase(data.product);
                    Core.App.layer.modal.OpenConfirmWindow("確認", "購入は完了しています。", (w) =>
                    {
                        w.Close();
                    });
                    AppsFlyerManager.trackPurchase(data);
                    break;

                // Every other state, such as OS type errors, invalid package or receipt, or
                // AddPointError, is treated as final. The store transaction is still confirmed and
                // onFailed runs, but the entry stays in the pending list.
                default:
                    m_StoreController.ConfirmPendingPurchase(data.product);
                    Core.App.layer.modal.OpenErrorWindow("エラー", string.Format("購入に失敗しました。\nエラーコード：{0}", (int)data.state));
                    onFailed();
                    break;
            }
        }

        /// <summary>
        /// Both overlays are hidden before the dialog opens, which ends any blocking step that an
        /// earlier call started.
        /// </summary>
        void ShowError(Exception e, string title = "エラー")
        {
            Core.App.layer.modal.HideLoading();
            Core.App.layer.modal.HideBlankModal();
            Core.App.layer.modal.OpenConfirmWindow(title, e.Message, (w) =>
            {
                w.Close();
            });
        }
    }
}
