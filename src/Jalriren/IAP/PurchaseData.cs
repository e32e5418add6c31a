/*
 * Carries one purchase through the IAP flow: the package, the store product, the caller's
 * callbacks, and the state the server proxy sets. IapProduct is a serializable record of a product
 * code and its platform-specific IDs.
 */
using System;
using Core.VO;
using UnityEngine.Purchasing;

namespace Jalriren.IAP
{
    public class PurchaseData
    {
        public enum STATE
        {
            None = 0,

            Start = 1,
            OSTypeDifference = 201,
            OSTypeError = 202,
            InalidPackage = 301,
            /// <summary>
            /// The members after InalidPackage count up from 301, so ValidPackage is 302 and
            /// AddPointError is 306; OnPurchased shows these numbers as error codes.
            /// </summary>
            ValidPackage,
            ReceiptServerError,
            InvalidReceipt,
            ValidReceipt,
            AddPointError,
            Distributed = 400,
            Complete = 401
        }

        public string transactionCode;
        public STATE state;

        public PackageMasterVO vo;
        public Product product;

        public Action successCallback;
        public Action<string> failCallback;
    }

    [Serializable]
    public class IapProduct
    {
        public long code;
        public string product_id;
        public string product_ios_id;
        public string product_gp_id;
    }
}
