/*
 * One row of the AP/RP recovery list: from the required amount, the player's current value and the
 * per-unit recovery it works out how many units are needed and how much is recovered, shows the
 * before and after values, and enables the button only when enough is held. Charge-point rows
 * count in points, 100 per unit, instead of item pieces.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Core;
using Core.VO;
using Scenes;

namespace Shared.Modal
{
	public class DungeonItemCell : BaseScript
	{

		#region 侵攻DBにあるデータ
		[SerializeField]
		private RewardCellView rewardCell;
		[SerializeField]
		private Text itemName;
		[SerializeField]
		private Text itemNum;
		[SerializeField]
		private Text description;
		[SerializeField]
		private Text beforeVal;
		[SerializeField]
		private Text afterVal;
		[SerializeField]
		private Button button;
		#endregion

		//神力石1個の回復値
		private const int UnitChargePoint = 100;

		/// <summary>
		/// For item types other than Ap and Rp only the reward icon and name are set; the button
		/// gets no listener.
		/// </summary>
		public void Init(RewardVO vo, ItemType itemType, DungeonVO dungeon, Action<RewardVO, int, int> onClick, SceneAssets assets, ItemVO item)
		{
			// 必要スタミナ量を計算
            if(itemType.Equals(ItemType.Ap)){
                int val = CalcItemNumAp(vo, dungeon.stamina,  item.value);
                int apVal = CalcApVal(vo, dungeon.stamina,  item.value);
                // On a charge-point row item.num is the player's points and val is also in points,
                // so both sides use the same unit.
                button.SetInteractable(item.num >= val);

                //所持個数
    			if (item.num >= val)
    			{
    				itemNum.text = string.Format("所持数：{0}個", item.num);
    			}
    			else
    			{
    				itemNum.text = string.Format("<color=#f13333>所持数：{0}個</color>", item.num);
    			}

                //使用する個数
                description.text = string.Format("<color=#f13333>{0}</color>個使用してAPを<color=#f13333>{1}</color>回復します。", val, apVal);
    			beforeVal.text = string.Format("（AP: {0}", Core.App.core.player.stamina.stamina);
    			afterVal.text = string.Format("<color=#f13333>{0}</color>）", Core.App.core.player.stamina.stamina + apVal);

    			//ボタン押下時
    			button.SetListener(() => onClick(vo, val, apVal));
            }else if(itemType.Equals(ItemType.Rp)){
                int val = CalcItemNumRp(vo, dungeon.rp, item.value);
                int rpVal = CalcRpVal(vo, dungeon.rp, item.value);
                button.SetInteractable(item.num >= val);

                //所持個数
    			if (item.num >= val)
    			{
    				itemNum.text = string.Format("所持数：{0}個", item.num);
    			}
    			else
    			{
    				itemNum.text = string.Format("<color=#f13333>所持数：{0}個</color>", item.num);
    			}

                //使用する個数
                description.text = string.Format("<color=#f13333>{0}</color>個使用してRPを<color=#f13333>{1}</color>回復します。", val, rpVal);
    			beforeVal.text = string.Format("（RP:{0}", Core.App.core.player.raid_point.raid_point);
    			afterVal.text = string.Format("<color=#f13333>{0}</color>）", Core.App.core.player.raid_point.raid_point + rpVal);

    			//ボタン押下時
    			button.SetListener(() => onClick(vo, val, rpVal));
            }

			Debug.Log(assets.Find<Sprite>(vo.icon_path));
			rewardCell.Init(vo, assets.Find<Sprite>(vo.icon_path));
			rewardCell.ShowBg();
			rewardCell.ShowFrame();
			rewardCell.Show();

			itemName.text = vo.name;
		}


        /// <summary>
        /// (diff - 1) / apVal + 1 is a ceiling division for positive diff. Example: max_stamina 50
        /// and value 20 give apVal 10; needing 30 with 7 held gives diff 23 and 3 items, or 300
        /// points on a charge-point row. With diff 0 it still returns 1, and apVal 0 would throw on
        /// division.
        /// </summary>
        private int CalcItemNumAp(RewardVO vo, int stamina,  int value)
        {
            var diff = stamina - App.core.player.stamina.stamina; // 不足分を計算
            int apVal = (int)Math.Ceiling(App.core.player.stamina.max_stamina / 100d * value); //回復するAP量
            switch (vo.content_type)
            {
                case RewardType.ChargePoint: //神力石 必要な個数×神力石１個分の回復量
                    return ((diff - 1) / apVal + 1) * UnitChargePoint;
                case RewardType.Item: //通常アイテム マス目を埋めるのに必要な個数
                    return (diff - 1) / apVal + 1;
                default:
                    return 0;
            }
        }

        /// <summary>
        /// Same rounding as CalcItemNumAp but returns the AP recovered, units times apVal: 30 in
        /// the example above, taking AP from 7 to 37.
        /// </summary>
        private int CalcApVal(RewardVO vo, int stamina,  int value)
        {
            var diff = stamina - App.core.player.stamina.stamina; // 不足分を計算
            int apVal = (int)Math.Ceiling(App.core.player.stamina.max_stamina / 100d * value); //回復するAP量
            return ((diff - 1) / apVal + 1) * apVal;
        }

        /// <summary>
        /// A charge-point unit recovers a fixed 5 RP and an item recovers its value. Example:
        /// needing 12 more RP with items worth 5 gives 3 items recovering 15, or 300 points on a
        /// charge-point row.
        /// </summary>
        private int CalcItemNumRp(RewardVO vo, int rp,  int value)
        {
            var diff = rp - App.core.player.raid_point.raid_point; // 不足分を計算
            var rpVal = vo.content_type == RewardType.ChargePoint ? 5 : value; //回復するRP量
            switch (vo.content_type)
            {
                case RewardType.ChargePoint: //神力石 必要な個数×神力石１個分の回復量
                    return ((diff - 1) / rpVal + 1) * UnitChargePoint;
                case RewardType.Item: //通常アイテム マス目を埋めるのに必要な個数
                    return (diff - 1) / rpVal + 1;
                default:
                    return 0;
            }
        }

        private int CalcRpVal(RewardVO vo, int rp,  int value)
        {
            var diff = rp - App.core.player.raid_point.raid_point; // 不足分を計算
            var rpVal = vo.content_type == RewardType.ChargePoint ? 5 : value; //回復するRP量
            return ((diff - 1) / rpVal + 1) * rpVal;
        }
	}
}
