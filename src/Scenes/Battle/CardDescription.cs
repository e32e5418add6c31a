/*
 * Shows a card detail popup built on BattleDeckCard. Show fills it through SetData, which draws
 * the base card, then the normal skill, then the special skill if its icon type is not None. Show
 * then scales the window in and records a real-time start. Update hides the popup five seconds
 * after Show, and Hide stops tweens on this object and resets its scale.
 */
using Core.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
	public class CardDescription : BattleDeckCard
	{
		[SerializeField] GameObject window;
		[SerializeField] Text cardName;
		[SerializeField] Text normalSkillName;
		[SerializeField] Text normalSkillDesc;
		[SerializeField] Image line;
		[SerializeField] Text specialSkillName;
		[SerializeField] Text specialSkillDesc;

		float startTime;

		public void Show(AllyUnit allyUnit)
		{
			SetData(allyUnit);
			gameObject.SetActive(true);
			iTween.ScaleFrom(window, new Vector3(0.96f, 0.96f, 1f), 0.12f);

			// realtimeSinceStartup ignores Time.timeScale, so the five-second timer runs even
			// while game time is paused.
			startTime = Time.realtimeSinceStartup;
		}

		public void Hide()
		{
            iTween.Stop(gameObject);
			gameObject.SetActive(false);
			// Resets this object's scale to 1 after the tween stop.
			transform.localScale = Vector3.one;
		}

		public override void SetData(AllyUnit unit)
		{
			base.SetData(unit);

			normalSkillName.text = unit.ability.name;
			normalSkillDesc.text = unit.ability.description;

			// With icon type None the special-skill texts are hidden, and any text from an earlier
			// card stays in them.
			if (unit.sp_ability.icon_type == Core.IconType.None)
			{
				HideSpecialSkill();
			}
			else
			{
				ShowSpecialSkill();
				specialSkillName.text = unit.sp_ability.name;
				specialSkillDesc.text = unit.sp_ability.description;
			}
		}

		void ShowSpecialSkill()
		{
			specialSkillName.SetActive(true);
			specialSkillDesc.SetActive(true);
		}

		void HideSpecialSkill()
		{
			specialSkillName.SetActive(false);
			specialSkillDesc.SetActive(false);
		}

		/// <summary>
		/// Replaces the base Update and does not call it.
		/// </summary>
		protected override void Update()
		{
			if (isActiveAndEnabled)
			{
				var time = Time.realtimeSinceStartup - startTime;
				if (time > 5f)
				{
					Hide();
				}
			}
		}
	}
}
