/*
 * Builds a window for spending charge points on a reward: the yes button is enabled and the
 * warning hidden only when the player holds at least requirePoint points, and
 * RewardBelongingsConsumeView shows the balance before and after.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;

namespace Shared.Modal
{
	public class ChargePointConsumeWindow : BaseWindow
	{
		[SerializeField]
		private Button yesButton;
		[SerializeField]
		private Button noButton;
		[SerializeField]
		private GameObject warningText;
		[SerializeField]
		private RewardBelongingsConsumeView rewardView;

		public static ChargePointConsumeWindow RewardBelongingsBuild(
			GameObject prefab,
			string title,
			string mainStr,
			int requirePoint,
			RewardVO vo,
			Sprite icon,
			Action<ChargePointConsumeWindow> onYesClick,
			Action<ChargePointConsumeWindow> onNoClick
		)
		{
			var window = BaseWindow.BuildFromPrefab<ChargePointConsumeWindow>(prefab);
			if (window == null)
			{
				Debug.unityLogger.LogError("ChargePointConsumeWindow.Build", "window == null");
				return null;
			}

			window.Init(title, mainStr, requirePoint, vo, icon, onYesClick, onNoClick);
			return window;
		}

		public void Init(
			string title,
			string mainStr,
			int requirePoint,
			RewardVO vo,
			Sprite icon,
			Action<ChargePointConsumeWindow> onYesClick,
			Action<ChargePointConsumeWindow> onNoClick
		)
		{
			// Listeners are appended with AddListener, so a null callback leaves its button
			// without one and a repeated Init adds a second handler.
			if (onYesClick != null)
			{
				yesButton.onClick.AddListener(() => {
					onYesClick(this);
				});
			}

			if (onNoClick != null)
			{
				noButton.onClick.AddListener(() => {
					onNoClick(this);
				});
			}

			// Equal points are enough: with 300 held and 300 required the button stays enabled,
			// with 250 it is disabled.
			if (App.core.player.charge_point.Point < requirePoint)
			{
				//購入不可状態
				yesButton.SetInteractable(false);
				warningText.SetActive(true);
			}
			else
			{
				//購入可状態
				yesButton.SetInteractable(true);
				warningText.SetActive(false);
			}

			rewardView.Init(title, mainStr, vo, icon, requirePoint);
			rewardView.SetActive(true);
		}
	}
}
