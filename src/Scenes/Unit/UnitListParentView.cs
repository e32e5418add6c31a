using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core;
using Core.VO;
using System.Linq;
using Shared;

namespace Scenes.Unit
{
	// ===========================
	// 上画面
	// ===========================
	public class UnitListParentView : TableViewController<UnitListInfo>
	{
		/// <summary>
		/// Full unit set; filtering and sorting always start from this list, never from the ordered
		/// copy.
		/// </summary>
		List<UnitVO> unitVOs;
		/// <summary>
		/// Same list instance as unitVOs until the first Show, so callers of GetOrderedUnitVOs see
		/// the unfiltered input before then.
		/// </summary>
		List<UnitVO> orderedUnitVOs;
		DeckVO deckVO;
		int colNum;
		SceneAssets assets;
		public UnityAction<UnitCellView> onInit = null;
		public UnityAction<UnitCellView> onClick = null;
		public UnityAction<UnitCellView> onLongTap = null;
		List<int> displayUnitIds;
		bool showUnitNameFlg;

		/// <summary>
		/// Every grid row has the same fixed height.
		/// </summary>
		protected override float CellHeightAtIndex(int index)
		{
			return 204f;
		}

		/// <summary>
		/// colNum must be positive: Show divides each unit's position by it to build rows.
		/// </summary>
		public void Init(List<UnitVO> units,
			int colNum,
			SceneAssets assets,
			UnityAction<UnitCellView> onInit = null,
			UnityAction<UnitCellView> onClick = null,
			UnityAction<UnitCellView> onLongTap = null)
		{
			this.unitVOs = units;
			this.orderedUnitVOs = units;
			this.colNum = colNum;
			this.assets = assets;
			this.onInit = onInit;
			this.onClick = onClick;
			this.onLongTap = onLongTap;
			this.showUnitNameFlg = false;
		}

		public void SetDeckVO(DeckVO vo)
		{
			this.deckVO = vo;
		}

		public void ShowUnitName()
		{
			this.showUnitNameFlg = true;
		}

		/// <summary>
		/// Takes effect only on the next Show; the grid keeps its current rows until then.
		/// </summary>
		public void UpdateUnitVOs(List<UnitVO> unitVOs)
		{
			this.unitVOs = unitVOs;
		}

		/// <summary>
		/// When headSelectedUnit is set, the first selected unit is moved to the front and the
		/// selection list passed in is cleared, so the caller's list is emptied.
		/// </summary>
		public void Show(UnitListConditionInfo conditionInfo, List<int> selectedUnitIds, bool headSelectedUnit = false)
		{
			var temp =FilteredUnitVOs(unitVOs, conditionInfo);
			orderedUnitVOs = OrderedUnitVOs(temp, conditionInfo);
			if (headSelectedUnit && selectedUnitIds.Any()) {
				// Looked up in the full list, so a unit removed by the filters is still moved to
				// the front.
				var uVO = unitVOs.FirstOrDefault(u => u.id == selectedUnitIds.First());
				if (uVO != null) {
					orderedUnitVOs.Remove(uVO);
					orderedUnitVOs.Insert(0, uVO);
				}
				// Cleared even when the unit was not found.
				selectedUnitIds.Clear();
			}
			displayUnitIds = orderedUnitVOs.Select(u => u.id).ToList();
			// Splits the ordered list into rows of colNum units; with colNum 4 and 10 units, rows
			// hold 4, 4 and 2.
			tableData = orderedUnitVOs
				.Select((v, i) => new { v, i })
				.GroupBy(v => v.i / colNum)
				.Select(g => g.Select(v => v.v).ToList())
				.ToList()
				.Select(unitList => new UnitListInfo(unitList, conditionInfo.sortType, selectedUnitIds, this.assets)
				{
					deckVO = this.deckVO,
					showUnitNameFlg = this.showUnitNameFlg,
					onInit = this.onInit,
					onClick = this.onClick,
					onLongTap = this.onLongTap
				}).ToList();
			// Scrolls back to the top only when nothing is selected.
			bool headToTop = selectedUnitIds.Count == 0;
			this.UpdateContents(headToTop);
		}

		/// <summary>
		/// A null unit is checked as id 0. Valid only after Show has filled displayUnitIds.
		/// </summary>
		public bool IsDisplay(UnitVO selectedUnitVO)
		{
			var id = selectedUnitVO != null ? selectedUnitVO.id : 0;
			return this.displayUnitIds.Contains(id);
		}

		public List<UnitVO> GetOrderedUnitVOs()
		{
			return orderedUnitVOs;
		}

		// ---------------
		// フィルター
		// ---------------

		List<UnitVO> FilteredUnitVOs(List<UnitVO> targets, UnitListConditionInfo conditionInfo)
		{
			// Works on a copy so RemoveAll leaves the caller's list intact.
			var unitVOs = targets.ToList();
			// Each flag left off removes that type; with every flag in a group off, the result is
			// empty.
			if (!conditionInfo.attrTypeRock) {
				unitVOs.RemoveAll(u => u.attribute_type == AttrType.Red);
			}
			if (!conditionInfo.attrTypeScissors) {
				unitVOs.RemoveAll(u => u.attribute_type == AttrType.Blue);
			}
			if (!conditionInfo.attrTypePaper) {
				unitVOs.RemoveAll(u => u.attribute_type == AttrType.Green);
			}
			if (!conditionInfo.iconTypeAttack) {
				unitVOs.RemoveAll(u => u.icon_type == IconType.Attack);
			}
			if (!conditionInfo.iconTypeBuff) {
				unitVOs.RemoveAll(u => u.icon_type == IconType.Buff);
			}
			if (!conditionInfo.iconTypeDebuff) {
				unitVOs.RemoveAll(u => u.icon_type == IconType.Debuff);
			}
			if (!conditionInfo.iconTypeHeal) {
				unitVOs.RemoveAll(u => u.icon_type == IconType.Heal);
			}
			if (!conditionInfo.weaponTypeSword) {
				unitVOs.RemoveAll(u => u.weapon_type == WeaponType.Sword);
			}
			if (!conditionInfo.weaponTypeSpear) {
				unitVOs.RemoveAll(u => u.weapon_type == WeaponType.Spear);
			}
			if (!conditionInfo.weaponTypeMagic) {
				unitVOs.RemoveAll(u => u.weapon_type == WeaponType.Magic);
			}
			if (!conditionInfo.weaponTypeBow) {
				unitVOs.RemoveAll(u => u.weapon_type == WeaponType.Bow);
			}
			if (!conditionInfo.weaponTypeAxe) {
				unitVOs.RemoveAll(u => u.weapon_type == WeaponType.Axe);
			}
			if (!conditionInfo.weaponTypeHeal) {
				unitVOs.RemoveAll(u => u.weapon_type == WeaponType.Heal);
			}

			return unitVOs;
		}

		/// <summary>
		/// Sorts by the main key, then three tie-breakers.
		/// </summary>
		List<UnitVO> OrderedUnitVOs(List<UnitVO> targets, UnitListConditionInfo conditionInfo)
		{
			System.Func<UnitVO, int> currentCondition;
			System.Func<UnitVO, int> condition1;
			System.Func<UnitVO, int> condition2;
			System.Func<UnitVO, int> condition3;
			switch (conditionInfo.sortType)
			{
			case SortType.Level:
				currentCondition = (u) => { return u.level; };
				condition1 = (u) => { return u.exp; };
				condition2 = (u) => { return (int)u.rarity_type; };
				condition3 = (u) => { return u.id; };
				break;
			case SortType.Rarity:
				currentCondition = (u) => { return (int)u.rarity_type; };
				condition1 = (u) => { return u.level; };
				condition2 = (u) => { return u.exp; };
				condition3 = (u) => { return u.id; };
				break;
			case SortType.Id:
				currentCondition = (u) => { return u.id; };
				condition1 = (u) => { return u.level; };
				condition2 = (u) => { return u.exp; };
				condition3 = (u) => { return (int)u.rarity_type; };
				break;
			case SortType.InDeck:
				// With a deck set, main-deck units score 2 and sub-deck units score 1 in the next
				// key, so descending order lists the main deck, then the sub-deck, then the rest;
				// without a deck, both keys use inDeckInt.
				currentCondition = (u) => { return deckVO != null ? (this.deckVO.IsUnitInDeck(u.id) ? 2 : 0): u.inDeckInt; };
				condition1 = (u) => { return deckVO != null ? (this.deckVO.IsUnitInSubDeck(u.id) ? 1 : 0): u.inDeckInt; };
				condition2 = (u) => { return u.level; };
				condition3 = (u) => { return u.id; };
				break;
			case SortType.Hp:
				currentCondition = (u) => { return u.total_hp; };
				condition1 = (u) => { return u.level; };
				condition2 = (u) => { return u.exp; };
				condition3 = (u) => { return u.id; };
				break;
			case SortType.Power:
				currentCondition = (u) => { return u.total_power; };
				condition1 = (u) => { return u.level; };
				condition2 = (u) => { return u.exp; };
				condition3 = (u) => { return u.id; };
				break;
			case SortType.Code:
				currentCondition = (u) => { return u.code; };
				condition1 = (u) => { return (int)u.rarity_type; };
				condition2 = (u) => { return (int)u.weapon_type; };
				condition3 = (u) => { return u.id; };
				break;
			default:
				currentCondition = (u) => { return u.level; };
				condition1 = (u) => { return (int)u.rarity_type; };
				condition2 = (u) => { return u.exp; };
				condition3 = (u) => { return u.id; };
				break;
			}
			if (conditionInfo.orderType == OrderType.Asc) {
				return targets.OrderBy(currentCondition).ThenBy(condition1).ThenBy(condition2).ThenBy(condition3).ToList();
			} else {
				// The last key stays ascending in both directions, so ties fall back to ascending
				// id where id is the last key.
				return targets.OrderByDescending(currentCondition).ThenByDescending(condition1).ThenByDescending(condition2).ThenBy(condition3).ToList();
			}
		}
	}
}
