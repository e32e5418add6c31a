/*
 * Drives the level-up dialog for an upgradable garden object. It shows the current and next level
 * with their boosts, the bronze held and required, the required items, and a level-up button. Init
 * stores the scene and garden data and must run before Show, which reads them. Show finds the
 * grade master for the object's current level and fills the texts. It then lets IsMaxLevel switch
 * between the requirement view and a max-level notice. Clicking level-up passes the object to the
 * caller's callback and then hides the dialog.
 */
using System;
using Scenes.Item;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;

namespace Scenes.Garden
{
	public class GardenUpgradableInfoDialogView : BaseScript
	{
		[SerializeField]
		private GardenUpgradableItemsView itemView;
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Text objectName;
		[SerializeField]
		private Text description;
		[SerializeField]
		private Shared.Number fromLevel;
		[SerializeField]
		private Text fromEnhancement;
		[SerializeField]
		private Shared.Number toLevel;
		[SerializeField]
		private Text toEnhancement;
		[SerializeField]
		private Text bronze;
		[SerializeField]
		private Text requireBronze;
		[SerializeField]
		private Button modalButton;
		[SerializeField]
		private Button levelUpButton;
		[SerializeField]
		private Button closeButton;
		[SerializeField]
		private Text notLevelUpText;

		private GardenScene scene;
		private GardenVO gardenVO;
		private GardenObjectVO objVO;
		private GardenObjectGradeVO gradeMaster;
		private Action<GardenObjectVO> levelUpAction;

		public void Init(GardenScene scene, GardenVO gardenVO)
		{
			this.scene = scene;
			this.gardenVO = gardenVO;

			modalButton.SetListener(() =>
			{
				Hide();
			});

			closeButton.SetListener(() =>
			{
				Hide();
			});

			notLevelUpText.SetActive(false);
		}

		/// <summary>
		/// 表示
		/// </summary>
		/// <param name="vo"></param>
		/// <param name="assets"></param>
		/// <param name="levelUpAction"></param>
		public void Show(GardenObjectVO vo, GardenAssets assets, Action<GardenObjectVO> levelUpAction)
		{
			// The grade master is the entry whose group_code and level both match the object. Its
			// bronze cost and require_items_info feed the texts and the item view below.
			gradeMaster = gardenVO.garden_object_grade_masters.Find(master => (master.group_code == vo.grade_group_code) && (master.level == vo.level));

			objVO = vo;
			this.levelUpAction = levelUpAction;
			icon.sprite = vo.FindIcon(assets);
			objectName.text = vo.name;
			description.text = vo.description;

			bronze.text = gardenVO.currencies.bronze.ToString();
			// At max level, IsMaxLevel later overwrites this with "0", so this line must stay
			// before SetRequireItems.
			requireBronze.text = gradeMaster.bronze.ToString();

			// The listener reads objVO and levelUpAction at click time, so it acts on the object
			// from the latest Show. Interactivity follows the object's can_level_up flag.
			levelUpButton.SetListener(() => { OnClickLevelUp(); });
			levelUpButton.SetInteractable(vo.can_level_up);

			SetRequireItems(assets);
			SetEnhancementWindow(vo);

			gameObject.SetActive(true);
		}

		private void SetRequireItems(GardenAssets assets)
		{
			// 必要なものを持っているか判定前に、現在のレベルが最大以上か判定する
			if (IsMaxLevel())
			{
				return;
			}

			itemView.SetActive(true);
			notLevelUpText.SetActive(false);

			var requireItemImages = new System.Collections.Generic.List<Sprite>();
			foreach (var item in gradeMaster.require_items_info)
			{
				var icon = assets.sceneAssets.Find<Sprite>(item.icon_path);
				// A missing icon keeps its slot as null, so the icons stay in step with the items.
				requireItemImages.Add(icon);
			}

			itemView.Init(scene, gardenVO.upgradable_items, gradeMaster, requireItemImages);
		}

		private bool IsMaxLevel()
		{
			// Besides returning the answer, this toggles the UI. At max level it hides the item
			// view, the next-level widgets and the button, and shows the notice. Otherwise it
			// shows them again, undoing any earlier max-level display.
			if (objVO.level >= objVO.max_level)
			{
				itemView.SetActive(false);
				notLevelUpText.SetActive(true);
				notLevelUpText.text = "最大レベルのため、これ以上レベルアップできません。";
				toLevel.SetActive(false);
				toEnhancement.SetActive(false);
				requireBronze.text = "0";
				levelUpButton.SetActive(false);
				return true;
			}

			itemView.SetActive(true);
			notLevelUpText.SetActive(false);
			toLevel.SetActive(true);
			toEnhancement.SetActive(true);
			levelUpButton.SetActive(true);

			return false;
		}

		private void SetEnhancementWindow(GardenObjectVO vo)
		{
			fromLevel.SetNum(vo.level);
			fromEnhancement.text = vo.enhancement_label + "+" + vo.enhancement_effect_ratio * 0.1f + "%";

			// The next level is clamped to max_level: level 3 of 5 shows 4, and level 5 of 5 shows
			// 5.
			var nextLevel = (vo.level >= vo.max_level) ? vo.max_level : vo.level + 1;
			toLevel.SetNum(nextLevel);
			toEnhancement.text = vo.enhancement_label + "+" + vo.next_enhancement_effect_ratio * 0.1f + "%";
		}

		private void OnClickLevelUp()
		{
			// The callback runs before Hide because Hide clears objVO and levelUpAction.
			levelUpAction(objVO);
			Hide();
		}

		private void Hide()
		{
			gradeMaster = null;
			objVO = null;
			levelUpAction = null;
			icon.sprite = null;
			objectName.text = string.Empty;
			description.text = string.Empty;
			bronze.text = string.Empty;
			requireBronze.text = string.Empty;
			fromLevel.Reset();
			fromEnhancement.text = string.Empty;
			toLevel.Reset();
			toEnhancement.text = string.Empty;
			notLevelUpText.text = string.Empty;
			notLevelUpText.SetActive(false);
			gameObject.SetActive(false);
		}
	}
}
