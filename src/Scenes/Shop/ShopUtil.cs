/*
 * Static helpers that fill the parts of a shop item cell from a ShopItemInfo: the reward icon with
 * decorations chosen by content type, the remaining purchase count, the sale period label and the
 * type label. Each helper only touches the object passed to it, so a cell view can call them in
 * any order.
 */
using System;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class ShopUtil
    {
        public static void ShowIcon(RewardCellView reward, ShopItemInfo itemData)
        {
            var itemVO = itemData.shopItem;
            reward.Init (itemVO.rewardVO, itemData.icon);

            // Items get a background and an attribute icon, plus a frame unless they are unit
            // pieces. Units add rarity stars and a weapon icon. Weapons get a background, a frame
            // and rarity. The other listed types show the bare icon.
            switch (itemVO.content_type)
            {
                case RewardType.Item:
                    reward.ShowBg ();
                    if (! itemVO.rewardVO.IsUnitPiece ())
                    {
                        reward.ShowFrame ();
                    }
                    reward.ShowAttrIcon ();
                    break;
                case RewardType.Unit:
                    reward.ShowBg ();
                    reward.ShowFrame ();
                    reward.ShowRarities();
                    reward.ShowAttrIcon ();
                    reward.ShowWeaponIcon();
                    break;
                case RewardType.Weapon:
                    reward.ShowBg ();
                    reward.ShowFrame ();
                    reward.ShowRarities();
                    break;
                case RewardType.Avatar:
                    break;
                case RewardType.GardenObject:
                    break;
                case RewardType.GardenBackground:
                    break;
                case RewardType.GardenWall:
                    break;
                case RewardType.GardenFloor:
                    break;
                case RewardType.GardenAvatar:
                    break;
                case RewardType.PackItem:
                    break;
                case RewardType.Stamp:
                    break;
                default:
                    // An unknown type is logged, but the icon is still shown below.
                    Debug.LogError("unknown reward_type:" + itemVO.content_type);
                    break;
            }

            reward.Show ();
        }

        public static void ShowRemainNum(GameObject remainNum, ShopItemInfo itemData)
        {
            // A limit of 0 means no purchase limit, so the badge is hidden. Any other value shows
            // limitNumString.
            if (itemData.shopItem.limit_num != 0)
            {
                remainNum.SetActive (true);
                remainNum.FindDeep<Text> ("Text").text = itemData.shopItem.limitNumString;
            }
            else
            {
                remainNum.SetActive (false);
            }
        }

        public static void ShowPeriod(GameObject period, string remainSecondsLabel)
        {
            // A null or empty label means there is no period to show, so the object is hidden and
            // its text is left unchanged.
            if (remainSecondsLabel.IsNullOrEmpty())
            {
                period.SetActive (false);
                return;
            }

            period.FindDeep<Text>("Text").text = remainSecondsLabel;
            period.gameObject.SetActive(true);
        }

        public static void ShowType (Text text, ShopItemInfo itemData)
        {
            var itemVO = itemData.shopItem;
            // An empty label clears the text and logs the content type as an error, but the cell
            // is not hidden.
            if (itemVO.type_label.IsNullOrEmpty ())
            {
                text.text = String.Empty;
                Debug.LogError("unknown reward_type:" + itemVO.content_type);
            }
            else
            {
                text.text = itemVO.type_label;
            }
        }
    }
}
