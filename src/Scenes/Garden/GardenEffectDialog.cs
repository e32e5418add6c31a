/*
 * Shows the summed garden effects for one of three coloured gardens. Init enables each colour
 * toggle only when a garden with the matching code exists, and it wires each toggle to Show(bool,
 * ...). Show() switches on the first interactable toggle and fires its event. The handler filters
 * that garden's objects to those with an effect, folds them into a new EffectValues, writes the
 * stat totals to the Number widgets and rebuilds the description rows. Init has to run before
 * Show() so the toggles have their listeners.
 */
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;
using Scenes.Story;

namespace Scenes.Garden
{
	/// <summary>
	/// 効果一覧
	/// </summary>
	public class GardenEffectDialog : BaseScript
	{
		[SerializeField]
		private Number hp = null;
		[SerializeField]
		private Number exp = null;
		[SerializeField]
		private Number attack = null;
		[SerializeField]
		private Number defence = null;
		[SerializeField]
		private Number critical_rate = null;
		[SerializeField]
		private Number critical_damage = null;
		[SerializeField]
		private Number attr_attack_r = null;
		[SerializeField]
		private Number attr_attack_b = null;
		[SerializeField]
		private Number attr_attack_g = null;
		[SerializeField]
		private Number attr_defence_r = null;
		[SerializeField]
		private Number attr_defence_b = null;
		[SerializeField]
		private Number attr_defence_g = null;

		[SerializeField]
		private ScrollRect scrollRect = null;
		[SerializeField]
		private GameObject itemPrefab = null;

		[SerializeField]
		private ToggleGroup toggleGroup = null;
		[SerializeField]
		private Toggle redToggle = null;
		[SerializeField]
		private Toggle blueToggle = null;
		[SerializeField]
		private Toggle greenToggle = null;
		/// <summary>
		/// Text colour for positive totals in SetNum; zero or negative totals are shown in white.
		/// </summary>
		private const UInt32 redColor = 0xff5149ff;

		/// <summary>
		/// 初期化
		/// </summary>
		/// <param name="vo"></param>
		public void Init(GardenVO vo)
		{
			var redGarden = vo.gardens.FirstOrDefault(g => g.garden_code == 3);
			var blueGarden = vo.gardens.FirstOrDefault(g => g.garden_code == 4);
			var greenGarden = vo.gardens.FirstOrDefault(g => g.garden_code == 5);

			redToggle.SetInteractable(redGarden != null);
			blueToggle.SetInteractable(blueGarden != null);
			greenToggle.SetInteractable(greenGarden != null);

			// The toggle's new state arrives as action. Show returns early on false, so only the
			// toggle being switched on rebuilds the panel.
			redToggle.SetListener(action => Show(action, vo, GardenCodeType.Red));
			blueToggle.SetListener(action => Show(action, vo, GardenCodeType.Blue));
			greenToggle.SetListener(action => Show(action, vo, GardenCodeType.Green));
		}

		/// <summary>
		/// 表示
		/// </summary>
		public void Show()
		{
			if (redToggle.interactable)
			{
				redToggle.isOn = true;
				blueToggle.isOn = false;
				greenToggle.isOn = false;
				// The event is invoked directly so the panel is rebuilt even when the toggle was
				// already on. If no toggle is interactable, nothing is shown.
				redToggle.onValueChanged.Invoke(true);
			}
			else if (blueToggle.interactable)
			{
				redToggle.isOn = false;
				blueToggle.isOn = true;
				greenToggle.isOn = false;
				blueToggle.onValueChanged.Invoke(true);
			}
			else if (greenToggle.interactable)
			{
				redToggle.isOn = false;
				blueToggle.isOn = false;
				greenToggle.isOn = true;
				greenToggle.onValueChanged.Invoke(true);
			}
		}

		/// <summary>
		/// 表示
		/// </summary>
		public void Show(bool action, GardenVO gardenVO, GardenCodeType code)
		{
			if (!action)
				return;
			// The garden is matched by the enum's integer value of the colour code.
			var garden = gardenVO.gardens.FirstOrDefault(g => g.garden_code == (int)code);
			var ids = garden.garden_object_ids;
			// HasEffect drops objects that have neither an effect type nor an enhancement type.
			var objs = gardenVO.garden_objects.Where(o => ids.Contains(o.id) && HasEffect(o)).ToList();

			// A new instance is needed because EffectValues only accumulates.
			EffectValues ev = new EffectValues();
			foreach (var obj in objs)
			{
				ev.Update(obj);
			}
			UpdateValues(ev);
			gameObject.SetActive(true);
		}

		/// <summary>
		/// 値を更新するよ
		/// </summary>
		/// <param name="v"></param>
		private void UpdateValues(EffectValues v)
		{
			SetNum(hp, v.hp);
			SetNum(exp, v.exp);
			SetNum(attack, v.attack);
			SetNum(defence, v.defence);
			SetNum(critical_rate, v.critical_rate);
			SetNum(critical_damage, v.critical_damage);
			SetNum(attr_attack_r, v.attr_attack_r);
			SetNum(attr_attack_b, v.attr_attack_b);
			SetNum(attr_attack_g, v.attr_attack_g);
			SetNum(attr_defence_r, v.attr_defence_r);
			SetNum(attr_defence_b, v.attr_defence_b);
			SetNum(attr_defence_g, v.attr_defence_g);

			var parent = scrollRect.content.transform;
			// Removes the previous rows before adding new ones. There is one itemPrefab copy per
			// description, and the copy is activated because the prefab may be inactive.
			var texts = parent.gameObject.GetComponentsInChildren<Text>();
			foreach (var text in texts)
			{
				Destroy(text.gameObject);
			}
			foreach (var desc in v.descriptions)
			{
				var item = Instantiate(itemPrefab, parent).GetComponent<Text>();
				item.text = desc;
				item.gameObject.SetActive(true);
			}
		}

		private static void SetNum(Number number, int v)
		{
			// For example, 15 becomes "+1.5%" in redColor, while 0 or a negative total becomes
			// "0%" in white.
			var str = v > 0 ? "+" + (v * 0.1f) + "%" : "0" + "%";
			UInt32 color = v > 0 ? redColor : 0xffffffff;

			number.SetNumStr(str, color);
		}

		private bool HasEffect(GardenObjectVO o)
		{
			if (o.effect_type != GardenEffectType.None)
				return true;
			if (o.enhancement_type != GardenEnhancementType.None)
				return true;
			return false;
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public void Hide()
		{
			gameObject.SetActive(false);
		}
	}
}
