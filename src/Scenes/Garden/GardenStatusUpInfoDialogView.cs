/*
 * Shows a modal dialog with a garden object's icon, name, description and status boost. Init binds
 * the backdrop and close buttons to Hide. Show stores the object in objVO before building the
 * boost text, which reads it, and Hide clears the fields and objVO.
 */
using System;
using Scenes.Item;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;

namespace Scenes.Garden
{
	public class GardenStatusUpInfoDialogView : Core.BaseScript
	{
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Text objectName;
		[SerializeField]
		private Text description;
		[SerializeField]
		private Text enhancement;
		[SerializeField]
		private Button modalButton;
		[SerializeField]
		private Button closeButton;

		private GardenObjectVO objVO;
		private Action<GardenObjectVO> levelUpAction;

		public void Init()
		{
			modalButton.SetListener(() =>
			{
				Hide();
			});

			closeButton.SetListener(() =>
			{
				Hide();
			});
		}

		/// <summary>
		/// 表示
		/// </summary>
		/// <param name="vo"></param>
		/// <param name="assets"></param>
		public void Show(GardenObjectVO vo, GardenAssets assets)
		{
			objVO = vo;
			icon.sprite = vo.FindIcon(assets);
			objectName.text = vo.name;
			description.text = vo.description;

			SetEnhancementWindow();

			gameObject.SetActive(true);
		}

		/// <summary>
		/// ステータスアップ効果ウィンドウにステータスアップ効果を設定する
		/// </summary>
		private void SetEnhancementWindow()
		{
			// effect_value is scaled by 0.1, so 25 is shown as "+2.5%" on the line under the
			// label.
			enhancement.text = objVO.enhancement_label + "\n +" + objVO.effect_value * 0.1f + "%";
		}

		private void Hide()
		{
			objVO = null;
			icon.sprite = null;
			objectName.text = string.Empty;
			description.text = string.Empty;
			enhancement.text = string.Empty;
			gameObject.SetActive(false);
		}
	}
}
