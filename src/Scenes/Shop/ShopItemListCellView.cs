/*
 * Renders one row of the shop item list from a ShopItemInfo. It shows the name and description,
 * the reward icon, the price in the item's currency, the remaining count, the period, the tab type
 * and the frame style. It also shows a requirement banner that says why the item cannot be bought.
 * Clicking the row hands the item to its onClickCell callback.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Shared;

namespace Scenes.Shop
{
	public class ShopItemListCellView : Shared.TableViewCell<ShopItemInfo>
	{
		[SerializeField]
		Button button;

		[SerializeField]
		Text shopItemName;

		[SerializeField]
		Text description;

		[SerializeField]
		Core.RewardCellView reward;

		[SerializeField]
		GameObject needMoneyGroup;

		[SerializeField]
		Image needBronze;

		[SerializeField]
		Image needSilver;

		[SerializeField]
		Image needGold;

		[SerializeField]
		GameObject needItemGroup;

		[SerializeField]
		List<Image> needItems;

		[SerializeField]
		GameObject needChargePointGroup;

		[SerializeField]
		Image needChargePoint;

		[SerializeField]
		Image needPaidChargePoint;

		[SerializeField]
		GameObject remainNum;

		[SerializeField]
		GameObject period;

		[SerializeField]
		Text type;

		[SerializeField]
		GameObject requirement;

        [SerializeField]
        Text requirementText;

		[SerializeField]
		Sprite normalFlame;

        [SerializeField]
        Sprite dailySpecialFlame;

        ShopItemInfo itemData;

		public override void UpdateContent (ShopItemInfo itemData)
		{
			this.itemData = itemData;
            shopItemName.text = itemData.shopItem.name;
			// Unit descriptions have carriage returns and line feeds removed and may be shortened
			// to fit; other descriptions are shown as stored.
			if (itemData.shopItem.IsUnit)
			{
				description.SetTextWithOmission(itemData.shopItem.description.Replace("\r", string.Empty).Replace("\n", string.Empty));
			}
			else
			{
				description.text = itemData.shopItem.description;
			}
			
			ShopUtil.ShowIcon (reward, itemData);
			ShowPrice ();
			ShopUtil.ShowRemainNum (remainNum, itemData);
			ShopUtil.ShowPeriod (period, itemData.shopItem.period);
			ShopUtil.ShowType (type, itemData);
			ShowDailySpecialFrame ();
            ShowRequirement ();
			button.SetListener (() => {
				itemData.onClickCell (itemData);
			});
		}

		void ShowPrice ()
		{
			// Exactly one of the three price groups is made visible; a currency type other than
			// these three leaves the groups as they were.
			switch (itemData.currencyType) {
			case Core.VO.ShopVO.CurrencyType.Currency:
				// All three coin prices are written, including any that are 0.
				needGold.gameObject.FindDeep<Text>("Text").text = "x" + itemData.shopItem.gold.ToString ();
				needSilver.gameObject.FindDeep<Text>("Text").text = "x" + itemData.shopItem.silver.ToString ();
				needBronze.gameObject.FindDeep<Text>("Text").text = "x" + itemData.shopItem.bronze.ToString ();
				needMoneyGroup.SetActive (true);
				needItemGroup.SetActive (false);
				needChargePointGroup.SetActive (false);
				break;
			case Core.VO.ShopVO.CurrencyType.Item:
				// Four item slots are laid out, and a slot is shown only when the shop lists a
				// held item at that index. The slot's icon comes from that held item and its count
				// from item_nums.
				for (var i = 0; i < 4; i++) {
					if (i < itemData.hasItems.Count) {
						needItems [i].gameObject.SetActive (true);
						needItems [i].sprite = itemData.assets.Find<Sprite> (itemData.hasItems [i].icon_path);
						needItems [i].gameObject.FindDeep<Text> ("Text").text = "x" + itemData.shopItem.item_nums [i].ToString ();
					} else {
						needItems [i].gameObject.SetActive (false);
					}
				}
				needMoneyGroup.SetActive (false);
				needItemGroup.SetActive (true);
				needChargePointGroup.SetActive (false);
				break;
			case Core.VO.ShopVO.CurrencyType.ChargePoint:
				// The regular and paid point prices are each shown only when they are above 0.
				if (itemData.shopItem.charge_point_num > 0) {
					needChargePoint.gameObject.FindDeep<Text>("Text").text = "x" + itemData.shopItem.charge_point_num.ToString ();
					needChargePoint.SetActive (true);
				} else {
					needChargePoint.SetActive (false);
				}
				if (itemData.shopItem.paid_charge_point_num > 0) {
					needPaidChargePoint.gameObject.FindDeep<Text>("Text").text = "x" + itemData.shopItem.paid_charge_point_num.ToString ();
					needPaidChargePoint.SetActive (true);
				} else {
					needPaidChargePoint.SetActive (false);
				}
				needMoneyGroup.SetActive (false);
				needItemGroup.SetActive (false);
				needChargePointGroup.SetActive (true);
				break;
			}
		}

        void ShowRequirement ()
        {
            // The checks run in order and only the first match is shown: purchase limit used up,
            // then possession limit or nothing gettable, then an uncleared dungeon, then rank. The
            // first two match the early returns in ShopItemInfo.IsEnough.
            if (itemData.shopItem.limit_num > 0 && itemData.shopItem.current_num <= 0) {
				requirement.SetActive (true);
                requirementText.text = "購入個数制限に達しています";
            } else if (itemData.shopItem.gettable_num <= 0 || itemData.shopItem.is_possession_limit) {
				requirement.SetActive (true);
				requirementText.text = "所持上限数に達しています";
			} else if (!itemData.shopItem.dungeon_condition_flg) {
                requirement.SetActive(true);
                requirementText.text = itemData.shopItem.dungeon_requirement + "をクリアする必要があります";
            } else if (itemData.shopItem.require_rank != 0 && itemData.shopItem.require_rank > App.core.player.rank.rank) {
				requirement.SetActive(true);
                requirementText.text = string.Format("ランク{0}以上で購入できます", itemData.shopItem.require_rank);
			} else {
				requirement.SetActive(false);
			}
		}

        void ShowDailySpecialFrame ()
        {
            // The frame is the Image on the cell's own GameObject; special_flg chooses between the
            // special and normal sprites.
            var backGround = GetComponent<Image>();

            if (itemData.shopItem.special_flg) {
                backGround.sprite = dailySpecialFlame;
            } else {
                backGround.sprite = normalFlame;
            }
        }
	}
}
