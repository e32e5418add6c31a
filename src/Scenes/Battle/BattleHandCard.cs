using System;
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.Battle;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
	/// <summary>
	/// One slot of the player's hand. The unit is drawn by the BattleAttackUnit on the same object,
	/// so its unit is the card's unit; the slot is empty while that unit is AllyUnit.Empty().
	/// </summary>
	[RequireComponent(typeof(BattleAttackUnit))]
	public class BattleHandCard : BattleBaseScript
	{
		[SerializeField]
		Button button;
		[SerializeField]
		LongTap longTap;
		[SerializeField]
		Shared.Number spNumber;
		[SerializeField]
		GameObject comboFrame;
		[SerializeField]
		GameObject spFrame;
		[SerializeField]
		GameObject curse;
		[SerializeField]
		Animator animator;

		BattleAttackUnit _card;
		Action<BattleHandCard, AllyUnit> _onClick;
		Action<AllyUnit> _onLongTap;
		bool _longTapInvoked;
		bool _animating;
		bool _shown;

		/// <summary>
		/// True while the player has this card selected for the next attack.
		/// </summary>
		public bool candidate { get; set; }

		BattleAttackUnit card
		{
			get
			{
				// Set up on first use with the scene's assets; Init starts it with an empty unit.
				if (_card == null)
				{
					_card = GetComponent<BattleAttackUnit>();
					_card.Init(scene.sceneAssets, scene.GetComponent<IconAssets>());
				}
				return _card;
			}
		}

		protected override void Start()
		{
			longTap.onLongTap = () =>
			{
				_longTapInvoked = true;
				if (_onLongTap != null && !IsEmpty())
				{
					_onLongTap(GetAllyUnit());
				}
			};
			longTap.onRelease = () =>
			{
				_longTapInvoked = false;
			};
			button.SetListener(() =>
			{
				// A long press also ends in a click on release, which is ignored.
				if (_longTapInvoked)
				{
					return;
				}
				if (_onClick != null && !IsEmpty())
				{
					_onClick(this, GetAllyUnit());
				}
			});
		}

		public void RegisterCallback(Action<BattleHandCard, AllyUnit> onClick, Action<AllyUnit> onLongTap)
		{
			_onClick = onClick;
			_onLongTap = onLongTap;
		}

		public override void Dispose()
		{
			_onClick = null;
			_onLongTap = null;
			_card = null;
			base.Dispose();
		}

		public void EnableButton()
		{
			button.interactable = true;
			longTap.interactable = true;
		}

		public void DisableButton()
		{
			button.interactable = false;
			longTap.interactable = false;
		}

		public void SetData(AllyUnit unit)
		{
			card.SetData(unit);
		}

		public void SetSp(int sp)
		{
			spNumber.SetNum(sp);
		}

		public bool IsEmpty()
		{
			return card.unit.IsEmpty();
		}

		/// <summary>
		/// Null while the slot is empty.
		/// </summary>
		public AllyUnit GetAllyUnit()
		{
			return IsEmpty() ? null : card.unit;
		}

		public int GetUnitID()
		{
			return card.unit.id;
		}

		public WeaponType GetWeaponType()
		{
			return card.unit.weapon_type;
		}

		public bool IsComboAvailable(List<WeaponType> weaponTypes)
		{
			return !IsEmpty() && weaponTypes.Contains(GetWeaponType());
		}

		public void ShowComboFrame()
		{
			comboFrame.SetActive(true);
		}

		public void HideComboFrame()
		{
			comboFrame.SetActive(false);
		}

		public void ShowSpFrame()
		{
			spFrame.SetActive(true);
		}

		public void HideSpFrame()
		{
			spFrame.SetActive(false);
		}

		public void SetCurseFlg(bool curse_flg)
		{
			curse.SetActive(curse_flg);
		}

		public bool IsAnimating()
		{
			return _animating;
		}

		/// <summary>
		/// Puts a drawn unit into this (empty) slot and slides it in.
		/// </summary>
		public IEnumerator Draw(AllyUnit allyUnit, int sp)
		{
			SetData(allyUnit);
			SetSp(sp);
			yield return SlideIn();
		}

		/// <summary>
		/// Slides in a card that holds a unit but has not been shown yet.
		/// </summary>
		public void SlideInIfNeeded()
		{
			if (!IsEmpty() && !_shown)
			{
				StartCoroutine(SlideIn());
			}
		}

		IEnumerator SlideIn()
		{
			_shown = true;
			yield return PlayAnimation("SlideIn");
		}

		public IEnumerator StartSp()
		{
			yield return PlayAnimation("Sp");
		}

		IEnumerator PlayAnimation(string stateName)
		{
			_animating = true;
			animator.Play(stateName, 0, 0);
			// One frame passes so the animator has entered the state before it is polled.
			yield return null;
			yield return new WaitForAnimation(animator, 0, 1f);
			_animating = false;
		}
	}
}
