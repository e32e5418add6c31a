/*
 * Plays one enhance-result cut-in: it sets the weapon icon, fills the shared before/after panel
 * and hands control to the required CutInEffectPlayer. The panel appears when the animation ends,
 * and the finish path resets the player's buttons and calls the caller's callback.
 */
using System;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Scenes.Weapon
{
	[RequireComponent(typeof(CutInEffectPlayer))]
	public class EnhanceResultCutIn : BaseScript
	{
		[SerializeField] private SpriteRenderer _icon;

		private EnhanceBeforeAfterPanel _beforeAfterPanel;
		private Action _onFinish;

		/// <summary>
		/// The panel and callback are kept in fields because the two player callbacks below need
		/// them later.
		/// </summary>
		public void Show(WeaponVO vo, SceneAssets sceneAssets, Button finishButton, EnhanceBeforeAfterPanel beforeAfterPanel, Action onFinish)
		{
			_beforeAfterPanel = beforeAfterPanel;
			_onFinish = onFinish;

			_icon.sprite = sceneAssets.Find<Sprite>(vo.icon_path);
			_beforeAfterPanel.Init(vo);

			var player = GetComponent<CutInEffectPlayer>();
			player.onAnimationFinish.AddListener(OnAnimationFinish);
			player.Play(OnFinish, finishButton);
		}

		public void OnAnimationFinish()
		{
			_beforeAfterPanel.ShowWithAnimation();
		}

		public void OnFinish()
		{
			var player = GetComponent<CutInEffectPlayer>();
			player.ResetButtons();
			_onFinish?.Invoke();
		}
	}
}
