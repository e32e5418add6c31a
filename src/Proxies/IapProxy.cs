/*
 * Handles in-app purchase calls: listing packages, checking a product, age verification, history,
 * and the two-step purchase. Purchase writes the server's transaction state back onto the caller's
 * PurchaseData. CompletePurchase finishes the transaction, updates the stored charge point and
 * refreshes the header. Both of these report failures in an error window instead of returning a
 * promise.
 */
using UnityEngine;
using System;
using Jalriren.IAP;
using Core.VO;
using Shared;
using Core;


namespace Proxies
{
    public class IapProxy : BaseProxy
    {
        /// <summary>
        /// Filled field by field in Purchase rather than through a constructor.
        /// </summary>
        private class StartTransParam : BaseParam
        {
            public string product_id;
            public string receipt_str;
            public string transaction_id;
            public AppConst.PlatformType os;
            public bool retry;
        }

        private class CheckProductParam : BaseParam
        {
            public string product_id;
            public CheckProductParam(string product_id)
            {
                this.product_id = product_id;
            }
        }

        private class AgeVerificationParam : BaseParam
        {
            public int year;
            public int month;
            public AgeVerificationParam(int year, int month)
            {
                this.year = year;
                this.month = month;
            }
        }

        /// <summary>
        /// Carries only the store's transaction id, which CompletePurchase takes from the same
        /// Product used in Purchase.
        /// </summary>
        private class CompleteParam : BaseParam
        {
            public string store_transaction_id;
        }

        // パッケージ一覧
        public Promise<PackageListResVO> PackageList()
        {
            return App.loader.GetJsonPromise<PackageListResVO>("/api/iaps.json", null, true);
        }

        // チェックプロダクト
        public Promise<CheckProductResVO> CheckProduct(PackageMasterVO package)
        {
            string path = "/api/iaps/check_product";
            // package must not be null; only its product_id is sent.
            return App.loader.PostJsonPromise<CheckProductResVO>(path, (new CheckProductParam(package.product_id)).json, true);
        }

        // 年齢確認
        public Promise<AgeVerificationResVO> AgeVerification(int year, int month)
        {
            string path = "/api/iaps/age_verification";
            // year and month are sent as two plain integers.
            return App.loader.PostJsonPromise<AgeVerificationResVO>(path, (new AgeVerificationParam(year, month)).json, true);
        }

        // 課金処理
        public void Purchase(bool retry, PurchaseData data, Action<PurchaseData> callback)
        {
            // The request combines the store product's id, receipt and transaction id from Unity
            // IAP with the retry flag; os is always set to Android here.
            var p = new StartTransParam();
            p.retry = retry;
            p.product_id = data.product.definition.storeSpecificId;
            p.receipt_str = data.product.receipt;
            p.transaction_id = data.product.transactionID;
            p.os = AppConst.PlatformType.Android;
            loader.PostJsonPromise<StartTransRes>("/api/iaps/purchase.json", p.json, true)
                .Done((res) =>
                {
                    // The server's state and transaction code are written onto the caller's data
                    // before callback runs, and a package the caller already set is kept.
                    data.state = res.state;
                    data.transactionCode = res.transaction_code;
                    if (data.vo == null)
                    {
                        data.vo = res.package;
                    }
                    callback(data);
                }).Catch((e) =>
                {
                    // On failure callback is never invoked; the user sees the error message
                    // instead.
                    App.layer.modal.OpenErrorWindow("エラー", e.Message);
                });
        }

        // 課金完了
        public void CompletePurchase(PurchaseData data, Action callback)
        {
            var p = new CompleteParam();
            p.store_transaction_id = data.product.transactionID;
            loader.PostJsonPromise<CompleteRes>("/api/iaps/complete.json", p.json, true)
                .Done((res) =>
                {
                    if (data.vo == null)
                    {
                        data.vo = res.package;
                    }
                    // Only charge_point is taken from the returned player, and the header is
                    // refreshed only after it is stored.
                    App.core.player.charge_point = res.player.charge_point;
                    App.layer.header.UpdateChargePoint();
                    callback();
                }).Catch((e) =>
                {
                    App.layer.modal.OpenErrorWindow("エラー", e.Message);
                });
        }

        //履歴取得
        public Promise<PaymentHistoriesVO> Histories()
        {
            string path = "/api/iaps/histories";
            return App.loader.GetJsonPromise<PaymentHistoriesVO>(path, null, true);
        }

    }
}
