/*
 * Fills a fixed set of serialized require-item slots from a grade master's required items. Each
 * slot is paired with the player's owned count and, by index, its icon.
 */
using UnityEngine;
using System.Collections.Generic;
using Core;
using Core.VO;

namespace Scenes.Garden
{
	public class GardenUpgradableItemsView : BaseScript
	{
		[SerializeField]
		private List<GardenUpgradableRequireItemView> requireItems;

		/// <summary>
		/// 初期化
		/// </summary>
		public void Init(GardenScene scene, List<ItemVO> itemVOs, GardenObjectGradeVO master, List<Sprite> itemIcons)
		{
			ShowRequireItems(scene, itemVOs, master.require_items_info, itemIcons);
		}

		private void ShowRequireItems(GardenScene scene, List<ItemVO> itemVOs, List<ItemVO> requireItemVOs, List<Sprite> itemIcons)
		{
			for (int i = 0; i < requireItems.Count; i++)
			{
				if (requireItemVOs.Count > i)
				{
					// The owned count comes from the player's items matched by code, or 0 when not
					// owned. With 3 slots and 2 required items, slots 0 and 1 are filled and slot
					// 2 is hidden.
					var vo = itemVOs.Find(v => v.code == requireItemVOs[i].code);
					var num = (vo == null) ? 0 : vo.num;

					requireItems[i].SetActive(true);
					// Icons are matched by index; a missing one is null in its own slot.
					requireItems[i].PutItem(scene, requireItemVOs[i], itemIcons[i], num);
				}
				else
				{
					requireItems[i].SetActive(false);
					requireItems[i].ShowEmptyItem();
				}
			}
		}
	}
}
