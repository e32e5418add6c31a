/*
 * Hosts the app's modal UI. Each typed Open*Window method builds a window from a serialized
 * prefab, parents it under windowParent (or under this object) through Open, and then hides the
 * loading indicator and the blank click-blocker. A single loading coroutine, held in loadingCo,
 * stops loading screens from overlapping. ShowBlankModal blocks input while loading runs, and
 * HideLoading removes both the loading screen and the blocker. A separate handle, messageCo, lets
 * a new toast message cut off one that is still animating. CloseAll asks each BaseWindow under the
 * parent to close itself.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Shared;
using Shared.Modal;
using Core;
using Core.VO;

namespace Core
{
    public class ModalLayer : BaseScript
    {
        /// <summary>
        /// Selects which consume-window layout OpenChargePointConsumeWindow builds.
        /// </summary>
        public enum ChargePointWindowType
        {
            RewardBelongings,
            AP,
            RP
        }

        [SerializeField]
        private GameObject windowParent = null;

        // 確認ウインドウ
        [SerializeField]
        private GameObject confirmWindowPrefab = null;

        // エラーウインドウ
        [SerializeField]
        private GameObject errorWindowPrefab = null;

        [SerializeField]
        private GameObject yesNoWindowPreafab = null;

        [SerializeField]
        private GameObject resourceConsumeWindowPrefab = null;

        [SerializeField]
        private GameObject apRpItemWindowPrefab = null;

		[SerializeField]
		private GameObject chargePointConsumeWindowPrefab = null;

        [SerializeField]
        private GameObject paymentPackageListWindowPrefab = null;

        [SerializeField]
        private GameObject paymentHistoryWindowPrefab = null;

        [SerializeField]
        private GameObject loadingPrefab = null;

        [SerializeField]
        private GameObject battleLoadingPrefab = null;

        [SerializeField]
        private GameObject blankModal = null;

        [SerializeField]
        private Image messagePanel = null;

        /// <summary>
        /// Non-null while a loading screen is pending or shown. ShowLoading and ShowBattleLoading
        /// return early when it is set, and HideLoading clears it. It is an IEnumerator rather than
        /// a Coroutine, so StopCoroutine receives the same enumerator instance that was started.
        /// </summary>
        private IEnumerator loadingCo;

        /// <summary>
        /// Holds the handle of the current toast animation, so ShowMessage can stop it before
        /// starting another.
        /// </summary>
        private Coroutine messageCo;


        public void Open(BaseWindow window)
        {
            if (this.windowParent != null)
            {
                // Passing false for worldPositionStays keeps the window's local layout instead of
                // keeping its world position under the new parent.
                window.transform.SetParent(this.windowParent.transform, false);
            }
            else
            {
                window.transform.SetParent(this.transform, false);
            }
        }

        public void CloseAll()
        {
            List<BaseWindow> windows = new List<BaseWindow>();
            if (windowParent != null)
            {
                // GetComponentsInChildren is called without includeInactive, so only active
                // windows are found and closed.
                windows = windowParent.GetComponentsInChildren<BaseWindow>().ToList();
            }
            else
            {
                windows = GetComponentsInChildren<BaseWindow>().ToList();
            }
            foreach (var window in windows)
            {
                window.Close();
            }
        }

        public ConfirmWindow OpenConfirmWindow(string title, string mainStr, System.Action<ConfirmWindow> onClick)
        {
            var win = ConfirmWindow.Build(this.confirmWindowPrefab, title, mainStr, onClick);
            // Every Open*Window method builds, opens, then hides the loading indicator and blank
            // modal, so neither stays on top of a window opened in the middle of a request.
            this.Open(win);
            this.HideLoading();
            this.HideBlankModal();
            return win;
        }

        public ErrorWindow OpenErrorWindow(string title, string mainStr)
        {
            var win = ErrorWindow.Build(this.errorWindowPrefab, title, mainStr);
            this.Open(win);
            this.HideLoading();
            this.HideBlankModal();
            return win;
        }

        public YesNoWindow OpenYesNoWindow(string title, string mainStr, Action<YesNoWindow> onYesClick, Action<YesNoWindow> onNoClick)
        {
            var win = YesNoWindow.Build(this.yesNoWindowPreafab, title, mainStr, onYesClick, onNoClick);
            this.Open(win);
            this.HideLoading();
            this.HideBlankModal();
            return win;
        }

		public void OpenChargePointReceiveNoticeWindowIfNeeded(Action<YesNoWindow> onYesClick, Action<YesNoWindow> onNoClick, bool buyFlg = false)
		{
			// If the user has opted out of the notice and a yes callback exists, that callback
			// runs at once with a null window, so callers must accept null. If onYesClick is null,
			// the notice is shown even when the user has opted out.
			if (App.core.ignore_charge_point_receive_notice && onYesClick != null)
			{
				onYesClick(null);
				return;
			}

			OpenChargePointReceiveNoticeWindow (onYesClick, onNoClick, buyFlg);
		}

        public YesNoWindow OpenChargePointReceiveNoticeWindow(Action<YesNoWindow> onYesClick, Action<YesNoWindow> onNoClick, bool buyFlg = false)
        {
			// buyFlg switches to the alternate message text, and both texts include the platform
			// string from App.proxy.user.
			var mainStr = "神力石は有償・無償を問わず、プラットフォームごとに管理されます\n" + App.proxy.user.GetPlatformString() + "版で受け取ってよろしいですか？";
			if (buyFlg) {
				mainStr = "神力石は有償・無償を問わず、プラットフォームごとに管理されます\n" + App.proxy.user.GetPlatformString() + "で購入してよろしいですか？";
			}

            var win = YesNoWindow.BuildWithToggle(
                this.yesNoWindowPreafab,
                "確認",
				mainStr,
				(w) => {
		            // The opt-out toggle is saved only on the yes path, so choosing no never
		            // changes the ignore setting.
		            App.core.ignore_charge_point_receive_notice = w.isToggleOn();

					if (onYesClick != null)
		            {
		                onYesClick(w);
		            }
            	},
                onNoClick
            );
            this.Open(win);
            this.HideLoading();
            this.HideBlankModal();
            return win;
        }

        public ResourceConsumeWindow OpenResourceConsumeWindow(ResourceConsumeWindow.Config config)
        {
            var win = ResourceConsumeWindow.Build(this.resourceConsumeWindowPrefab, config);
            this.Open(win);
            this.HideLoading();
            this.HideBlankModal();
            return win;
        }

        public ApRpItemWindow OpenApRpItemWindow(ItemType itemType, List<ItemVO> items, DungeonVO dungeon, Scenes.SceneAssets assets, System.Action<ApRpItemWindow> onItemSelect, System.Action<ApRpItemWindow> onClose)
        {
            var win = ApRpItemWindow.Build(this.apRpItemWindowPrefab, itemType, items, dungeon, assets, onItemSelect, onClose);
            this.Open(win);
            this.HideLoading();
            this.HideBlankModal();
            return win;
        }

        public ChargePointConsumeWindow OpenChargePointConsumeWindow(
            ModalLayer.ChargePointWindowType type, 
            string title, 
            string mainStr, 
            int requirePoint, 
            System.Action<ChargePointConsumeWindow> onYesClick, 
            System.Action<ChargePointConsumeWindow> onNoClick,
            RewardVO  vo = null,
            Sprite icon = null)
        {
			// Only RewardBelongings builds a window; for AP or RP win stays null and this null is
			// returned without being opened.
			ChargePointConsumeWindow win = null;
			switch (type) {
			case ChargePointWindowType.RewardBelongings:
				win = ChargePointConsumeWindow.RewardBelongingsBuild (this.chargePointConsumeWindowPrefab, title, mainStr, requirePoint, vo, icon, onYesClick, onNoClick);
				break;
			default:
				break;
			}

            // Even when nothing is opened, the loading indicator and blank modal are still hidden
            // below.
            if (win != null)
            {
                this.Open(win);
            }
            this.HideLoading();
            this.HideBlankModal();
            return win;
        }

        public PaymentProductListWindow OpenPaymentProductListWindow(PackageListResVO vo)
        {
            var win = PaymentProductListWindow.Build(this.paymentPackageListWindowPrefab, vo);
            // These two methods hide loading before calling Open, unlike the others. Open itself
            // does not read or change the loading state.
            this.HideLoading();
            this.HideBlankModal();
            this.Open(win);
            return win;
        }

        public PaymentHistoryWindow OpenPaymentHistoriesWindow()
        {
            var win = PaymentHistoryWindow.Build(this.paymentHistoryWindowPrefab);
            this.HideLoading();
            this.HideBlankModal();
            this.Open(win);
            return win;
        }
    
        public void ShowLoading(float waitSec = 1.4f)
        {
            // A second request while one is pending is ignored and does not restart the delay.
            if (this.loadingCo != null) return;

            ShowBlankModal();

            // The blank modal blocks input at once, while the visible indicator waits waitSec (1.4
            // s by default). A request that finishes inside that delay therefore never shows the
            // indicator.
            this.loadingCo = StartLoading(this.loadingPrefab, waitSec);
            StartCoroutine(this.loadingCo);
        }

        public void ShowBattleLoading(string tips, float waitSec = 0f)
        {
            if (this.loadingCo != null) return;

            ShowBlankModal();

            var prefab = battleLoadingPrefab;

            // The Tips text is written on the prefab object before Loading.Build receives it.
            var tipsText = prefab.FindDeep<Text>("Tips");
            if(tipsText != null)
            {
                tipsText.text = tips;
            }

            this.loadingCo = StartLoading(prefab, waitSec);
            StartCoroutine(this.loadingCo);
        }

        private IEnumerator StartLoading(GameObject prefab, float waitSec)
        {
            // If a Loading object already exists under this layer, no new one is built and the
            // blank modal is hidden. loadingCo stays set until HideLoading runs.
            Loading loading = GetComponentInChildren<Loading>();
            if (loading != null)
            {
                HideBlankModal();
                yield break;
            }

            loading = Loading.Build(prefab);
            this.Open(loading);
            // Show is called only after the wait, so stopping the coroutine earlier keeps the
            // indicator hidden.
            yield return new WaitForSeconds(waitSec);
            loading.Show();
        }

        public void HideLoading()
        {
            if (this.loadingCo == null) return;

            HideBlankModal();
            StopCoroutine(this.loadingCo);
            this.loadingCo = null;
            // RemoveAll<Loading> removes the loading object built by StartLoading, whether or not
            // Show was reached.
            this.RemoveAll<Loading>(true);
        }

        public void ShowBlankModal(UnityAction onClick = null)
        {
            this.blankModal.SetActive(true);

            // Without onClick, the blank modal's button keeps whatever listener it already had.
            if (onClick != null) {
                var button = this.blankModal.GetComponent<Button>();
                button.SetListener(onClick);
            }

			AppEventHandler.StoreSelectedGameObject ();
        }

        public void HideBlankModal()
        {
            this.blankModal.SetActive(false);
        }

        public void ShowSuccessMessage(string message)
        {
            // The success and notice messages both use RGB (50, 43, 102), which StartMessage
            // converts to 0–1 floats.
            this.ShowMessage(message, 50, 43, 102);
        }

        public void ShowNoticeMessage(string message)
        {
            this.ShowMessage(message, 50, 43, 102);
        }

        private void ShowMessage(string message, int r, int g, int b)
        {
            // A newer message interrupts the current one. The stopped coroutine never reaches its
            // SetActive(false), but the new coroutine uses the same panel and hides it when it
            // ends.
            if (this.messageCo != null)
            {
                StopCoroutine(this.messageCo);
                this.messageCo = null;
            }

            this.messageCo = StartCoroutine(StartMessage(message, r, g, b));
        }

        private IEnumerator StartMessage(string message, int r, int g, int b)
        {
            (this.messagePanel.gameObject).FindDeep<Text>("Text").text = message;
            // Only r, g and b are replaced, so the panel keeps its alpha. For example, 50 becomes
            // 50/255f, about 0.196.
            var color = this.messagePanel.color;
            color.r = r / 255f;
            color.g = g / 255f;
            color.b = b / 255f;
            this.messagePanel.color = color;

            this.messagePanel.SetActive(true);
            var animator = this.messagePanel.GetComponent<Animator>();
            animator.Play("Show", 0, 0f);
            // Waits one frame so Play has been processed before WaitForAnimation checks layer 0.
            yield return null;
            yield return new WaitForAnimation(animator, 0, 1f);
            // The panel is hidden only once the Show animation on layer 0 has finished.
            this.messagePanel.SetActive(false);
        }
    }
}
