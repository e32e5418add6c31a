/*
 * Purchase history window: it closes from the background or close button and fills its list once
 * the histories request returns, opening an error window if the request fails.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core;
using Core.VO;

namespace Shared.Modal
{
	public class PaymentHistoryWindow : BaseWindow
	{
        [SerializeField]
        private Button background;

        [SerializeField]
        private Button closeButton;

		[SerializeField]
		private PaymentHistoryListView listView;

		/// <summary>
		/// Instantiates the prefab directly and looks up the component; a prefab without it logs
		/// and returns null.
		/// </summary>
		public static PaymentHistoryWindow Build(GameObject prefab)
		{
			var obj = Instantiate<GameObject>(prefab);
			var window = obj.GetComponent<PaymentHistoryWindow>();
			if (window == null)
			{
				Debug.unityLogger.LogError("PaymentHistoryWindow.Build", "window == null");
				return null;
			}

			window.Init();
			return window;
		}

		public void Init()
		{
			//閉じる
            background.SetListener(() => Close());
            closeButton.SetListener(() => Close());

			App.proxy.iap.Histories().Done((vo) =>
			{
				listView.Init(vo.histories);
			}).Catch((e) =>
			{
				App.layer.modal.OpenErrorWindow("エラー", e.Message);
			});
		}

    }

}
