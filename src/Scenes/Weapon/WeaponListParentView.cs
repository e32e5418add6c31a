/*
 * Table view that turns a weapon list into rows. Show filters the list stored by Init with the
 * condition flags, sorts it by the chosen key and direction, remembers the resulting ids, splits
 * it into rows of colNum weapons and rebuilds tableData before refreshing. Init must be called
 * before Show so that weaponVOs, colNum and assets are set. The optional onfiltered and onOrdered
 * hooks can replace the list after each stage, and SetCurrentDeckVO supplies the deck used by the
 * Equip sort.
 */
using Shared;
using System;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using Core.VO;
using Core;
using UnityEngine.UI;
using UniRx.Diagnostics;
using UnityEngine.Events;

namespace Scenes.Weapon
{
	public class WeaponListParentView : TableViewController<WeaponListInfo>
	{
		[HideInInspector]
		public List<WeaponVO> weaponVOs;
		private int colNum;
		/// <summary>
		/// Every row gets this same height, whatever its index.
		/// </summary>
		public float heightAtIndex = 142f;
		private SceneAssets assets;
		public UnityAction<WeaponCellView> onInit;
		public UnityAction<WeaponCellView> onClick;
		public UnityAction<WeaponCellView> onLongTap;

		// フィルタ・ソート完了後のイベントハンドラ
		public Func<List<WeaponVO>, List<WeaponVO>> onfiltered;
		public Func<List<WeaponVO>, List<WeaponVO>> onOrdered;

		// 表示中のウェポンID群
		private List<int> displayWeaponIds;

		// CurrentDeckView のキャッシュ
		private DeckVO currentDeckVO;

		protected override float CellHeightAtIndex (int index)
		{
			return heightAtIndex;
		}

		public void Init(List<WeaponVO> weaponVOs, int colNum, SceneAssets assets)
		{
			this.weaponVOs = weaponVOs;
			this.colNum = colNum;
			this.assets = assets;
		}

		/// <summary>
		/// Each row's WeaponListInfo gets an empty in-deck id list and shares the same callbacks,
		/// selectedId and showWeaponName. Example: 7 weapons with colNum 3 give rows of 3, 3 and 1.
		/// </summary>
		public void Show(
			WeaponListConditionInfo conditionInfo,
			bool scrollTop,
			int selectedId = 0,
			bool showWeaponName = false
		)
		{
			// フィルタリング
			var filteredVOs = FilteredWeaponVOs (conditionInfo);
			// ソート
			var orderedVOs = OrderedWeaponVOs (filteredVOs, conditionInfo);
			// 表示中のウェポンIDを記憶しておく
			displayWeaponIds = orderedVOs.Select (weaponVO => weaponVO.id).ToList ();
			// divideNum個ずつに分割
			var divideList = DivideList (orderedVOs, colNum);
			// tableData 作成
			tableData = divideList.Select (weaponList => new WeaponListInfo(weaponList, conditionInfo.sortType, new List<int>(), assets) {
				onInit = onInit,
				onClick = onClick,
				onLongTap = onLongTap,
				selectedId = selectedId,
				showWeaponName = showWeaponName,
			}).ToList ();
			// 更新. スクロール値は ScrollTop か 0 か
			UpdateContents (scrollTop);
		}

		public void SetCurrentDeckVO(DeckVO deckVO) {
			currentDeckVO = deckVO;
		}

		/// <summary>
		/// With divideNum 3, indices 0 to 2 become row 0, 3 to 5 row 1 and 6 row 2. The source
		/// order is kept, an empty source gives no rows, and a divideNum of 0 makes the division
		/// throw.
		/// </summary>
		private List<List<WeaponVO>> DivideList(List<WeaponVO> srcList, int divideNum) {
			// NOTE
			// ・Chunk だとオブジェクトごと参照を渡すのみなので、後続の操作でリストを新規発行すると参照が維持できなくなる
			// ・そのためインデックスでグループ化してカウントで除算して答えを求める
			return srcList.Select((v, i) => new { v, i })
				.GroupBy(v => v.i / divideNum)
				.Select(g => g.Select(v => v.v).ToList())
				.ToList ();
		}

		/// <summary>
		/// A null weapon is looked up as id 0. displayWeaponIds is only assigned in Show, so
		/// calling this before Show throws.
		/// </summary>
		public bool IsDisplay(WeaponVO selectedWeaponVO) {
			int weaponId = selectedWeaponVO != null ? selectedWeaponVO.id : 0;
			return displayWeaponIds.Contains (weaponId);
		}

		/// <summary>
		/// Works on a copy so that RemoveAll never changes weaponVOs. A false weapon-type flag
		/// drops every weapon of that type, and a false locked flag drops locked weapons, so locked
		/// weapons appear only when the flag is true. When onfiltered is set, its result replaces
		/// the filtered list.
		/// </summary>
		public List<WeaponVO> FilteredWeaponVOs(WeaponListConditionInfo conditionInfo) {
			// 配列をコピー
			var filteredVOs = weaponVOs.ToList ();

			// 武器での絞込
			if (conditionInfo.weaponTypeSword == false) {
				filteredVOs.RemoveAll(w => w.weapon_type == WeaponType.Sword);
			}
			if (conditionInfo.weaponTypeSpear == false) {
				filteredVOs.RemoveAll(w => w.weapon_type == WeaponType.Spear);
			}
			if (conditionInfo.weaponTypeAxe == false) {
				filteredVOs.RemoveAll(w => w.weapon_type == WeaponType.Axe);
			}
			if (conditionInfo.weaponTypeBow == false) {
				filteredVOs.RemoveAll(w => w.weapon_type == WeaponType.Bow);
			}
			if (conditionInfo.weaponTypeMagic == false) {
				filteredVOs.RemoveAll(w => w.weapon_type == WeaponType.Magic);
			}
			if (conditionInfo.weaponTypeHeal == false) {
				filteredVOs.RemoveAll(w => w.weapon_type == WeaponType.Heal);
			}
			if (conditionInfo.locked == false) {
				filteredVOs.RemoveAll(w => w.locked == true);
			}

			// イベントハンドラを実行
			return onfiltered != null ? onfiltered(filteredVOs) : filteredVOs;
		}

		public List<WeaponVO> OrderedWeaponVOs(List<WeaponVO> targets, WeaponListConditionInfo conditionInfo) {
			// Each sort type picks four keys: the chosen field first, then tie-breakers. Weapon
			// type is negated in most cases, so an ascending sort puts higher enum values first;
			// Evolve uses the value unnegated.
			Func<WeaponVO, int> thenOrder0, thenOrder1, thenOrder2, thenOrder3;
			switch (conditionInfo.sortType) {
			case SortType.Level:
				thenOrder0 = (w) => w.level;
				thenOrder1 = (w) => w.rarity_type;
				thenOrder2 = (w) => ((int)w.weapon_type) * -1;
				thenOrder3 = (w) => w.code;
				break;
			case SortType.Rarity:
				thenOrder0 = (w) => w.rarity_type;
				thenOrder1 = (w) => ((int)w.weapon_type) * -1;
				thenOrder2 = (w) => w.code;
				thenOrder3 = (w) => w.level;
				break;
			case SortType.Id:
				thenOrder0 = (w) => w.id;
				thenOrder1 = (w) => w.rarity_type;
				thenOrder2 = (w) => w.code;
				thenOrder3 = (w) => w.level;
				break;
			case SortType.Equip:
				// With no deck set, the weapon's own inDeckInt is used. Otherwise membership in
				// currentDeckVO gives 1 or 0, so in-deck weapons come last in ascending order and
				// first in descending order.
				thenOrder0 = (w) => {
					if (currentDeckVO == null) {
						return w.inDeckInt;
					}
					return currentDeckVO.IsWeaponInDeck(w.id) ? 1 : 0;
				};
				thenOrder1 = (w) => w.rarity_type;
				thenOrder2 = (w) => ((int)w.weapon_type) * -1;
				thenOrder3 = (w) => w.code;
				break;
			case SortType.Evolve:
				thenOrder0 = (w) => w.evolved_num;
				thenOrder1 = (w) => w.rarity_type;
				thenOrder2 = (w) => ((int)w.weapon_type);
				thenOrder3 = (w) => w.code;
				break;
			case SortType.Enhance:
				thenOrder0 = (w) => w.enhance_rank;
				thenOrder1 = (w) => w.rarity_type;
				thenOrder2 = (w) => ((int)w.weapon_type) * -1;
				thenOrder3 = (w) => w.code;
				break;
			case SortType.Hp:
				thenOrder0 = (w) => w.hp;
				thenOrder1 = (w) => w.rarity_type;
				thenOrder2 = (w) => ((int)w.weapon_type) * -1;
				thenOrder3 = (w) => w.code;
				break;
			case SortType.Power:
				thenOrder0 = (w) => w.power;
				thenOrder1 = (w) => w.rarity_type;
				thenOrder2 = (w) => ((int)w.weapon_type) * -1;
				thenOrder3 = (w) => w.code;
				break;
			case SortType.Code:
				thenOrder0 = (w) => w.code;
				thenOrder1 = (w) => w.rarity_type;
				thenOrder2 = (w) => ((int)w.weapon_type) * -1;
				thenOrder3 = (w) => w.code;
				break;
			// Any other sort type falls back to the same keys as Rarity.
			default:
				thenOrder0 = (w) => w.rarity_type;
				thenOrder1 = (w) => ((int)w.weapon_type) * -1;
				thenOrder2 = (w) => w.code;
				thenOrder3 = (w) => w.level;
				break;
			}
			// ソート昇順
			if (conditionInfo.orderType == OrderType.Asc) {
				targets = targets
					.OrderBy (thenOrder0)
					.ThenBy (thenOrder1)
					.ThenBy (thenOrder2)
					.ThenBy (thenOrder3)
					.ToList ();
			}
			// ソート降順
			else {
				// Only the first three keys are reversed, and the fourth still ascends. Example
				// for Level descending: level 10 comes before level 5, and among equal level and
				// rarity the weapon type value rises (the negation cancels the reversal), then
				// code rises.
				targets = targets
					.OrderByDescending (thenOrder0)
					.ThenByDescending(thenOrder1)
					.ThenByDescending(thenOrder2)
					.ThenBy(thenOrder3)
					.ToList ();
			}
			// イベントハンドラを実行
			return onOrdered != null ? onOrdered(targets) : targets;
		}
	}
}
