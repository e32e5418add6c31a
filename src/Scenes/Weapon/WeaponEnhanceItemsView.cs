/*
 * Fills a fixed set of item slots with the enhance master's required items, each paired with how
 * many the player holds. Slots beyond the master's list are shown empty.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Weapon
{
	public class WeaponEnhanceItemsView : BaseScript
	{
		[SerializeField] private List<WeaponEnhanceRequireItemView> requireItems;

		public void Init(List<ItemVO> itemVOs, WeaponEnhanceMasterVO master, List<Sprite> itemIcons)
		{
			ShowRequireItems(itemVOs, master.item_infos, itemIcons);
		}

		void ShowRequireItems(List<ItemVO> itemVOs, List<ItemVO> enhanceItemVOs, List<Sprite> itemIcons)
		{
			for (var i = 0; i < requireItems.Count; i++)
			{
				if (enhanceItemVOs.Count > i)
				{
					// The held count is looked up by item code among the player's items and is 0
					// when the player has none. itemIcons is indexed in step with the master's
					// list.
					var currentItemVO = itemVOs.Find((ItemVO vo) => vo.code == enhanceItemVOs[i].code);
					var num = currentItemVO == null ? 0 : currentItemVO.num;
					requireItems[i].SetActive();
					requireItems[i].PutItem(enhanceItemVOs[i], itemIcons[i], num);
				}
				else
				{
					requireItems[i].ShowEmptyItem();
				}
			}
		}
	}
}
