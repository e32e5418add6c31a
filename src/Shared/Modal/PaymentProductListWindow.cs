/*
 * Purchase window that hosts the product list and, when the response says age verification has not
 * been done, first shows the age verification view in its place. The verification result is pushed
 * into the product list, which re-checks each product button, and both views close through this
 * window's Close.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core;
using Core.VO;

namespace Shared.Modal
{
    public class PaymentProductListWindow : BaseWindow
    {
        [SerializeField]
        private Button background;

        [SerializeField]
        private ProductListView productListView;

        [SerializeField]
        private AgeVerificationView ageVerificationView;

        private Jalriren.IAP.IAPManager _chachedIAPManager;

        /// <summary>
        /// Fetches the IAPManager from this GameObject on first use and caches it.
        /// </summary>
        private Jalriren.IAP.IAPManager iapManager
        {
            get
            {
                if (_chachedIAPManager == null)
                {
                    _chachedIAPManager = GetComponent<Jalriren.IAP.IAPManager>();
                }
                return _chachedIAPManager;
            }
        }

        public static PaymentProductListWindow Build(GameObject prefab, PackageListResVO vo)
        {
            var obj = Instantiate<GameObject>(prefab);
            var window = obj.GetComponent<PaymentProductListWindow>();
            if (window == null)
            {
                Debug.unityLogger.LogError("PaymentProductListWindow.Build", "window == null");
                return null;
            }

            window.Init(vo);
            return window;
        }

        public void Init(PackageListResVO vo)
        {
            //閉じる
            background.SetListener(OnClose);

            // Initialised before the age branch so ProductListView has built its cells before
            // SetAgeVerificationRes can iterate them.
            productListView.Init(vo, OnClose, iapManager);
            if (!vo.age_verification_flg)
            {
                ageVerificationView.Init
                (
                    res => OnFinishAgeVerification(res),
                    () => OnClose()
                );

                productListView.Hide();
                ageVerificationView.Show();
            }
        }

        /// <summary>
        /// Swaps back to the product list and clears the loading and blank modal overlays.
        /// </summary>
        private void OnFinishAgeVerification(AgeVerificationResVO vo)
        {
            productListView.SetAgeVerificationRes(vo);

            ageVerificationView.Hide();
            productListView.Show();

            App.layer.modal.HideLoading();
            App.layer.modal.HideBlankModal();
        }

        private void OnClose()
        {
            Close();
        }
    }

}
