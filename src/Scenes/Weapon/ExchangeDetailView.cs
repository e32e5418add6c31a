/*
 * Shows a before/after currency breakdown that follows the current weapon selection. Init stores
 * gold, silver and bronze and shows them on both sides, so the two sides match until weapons are
 * passed in. UpdateDetail redraws the before side from the stored amounts and the after side as
 * those amounts plus the weapons' summed exchange values. Init has to run first, because
 * UpdateDetail reads only the stored fields.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;

namespace Scenes.Weapon
{
    public class ExchangeDetailView : BaseScript
    {
        /// <summary>
        /// 変更前骨董品の枚数
        /// </summary>
        [SerializeField]
        private Shared.Number beforeBronze;

        /// <summary>
        /// 変更前銀貨の枚数
        /// </summary>
        [SerializeField]
        private Shared.Number beforeSilver;

        /// <summary>
        /// 変更前金貨の枚数
        /// </summary>
        [SerializeField]
        private Shared.Number beforeGold;

        /// <summary>
        /// 変更後骨董品の枚数
        /// </summary>
        [SerializeField]
        private Shared.Number afterBronze;

        /// <summary>
        /// 変更後銀貨の枚数
        /// </summary>
        [SerializeField]
        private Shared.Number afterSilver;

        /// <summary>
        /// 変更後金貨の枚数
        /// </summary>
        [SerializeField]
        private Shared.Number afterGold;

        /// <summary>
        /// 変更前骨董品の枚数
        /// </summary>
        private int bronze;

        /// <summary>
        /// 変更前銀貨の枚数
        /// </summary>
        private int silver;

        /// <summary>
        /// 変更前金貨の総数枚数
        /// </summary>
        private int gold;

        /// <summary>
        /// 交換詳細の枚数を初期化する
        /// </summary>
        /// <param name="gold"></param>
        /// <param name="silver"></param>
        /// <param name="bronze"></param>
        public void Init(int gold, int silver, int bronze)
        {
            this.gold = gold;
            this.silver = silver;
            this.bronze = bronze;
            beforeBronze.SetNum(bronze);
            beforeSilver.SetNum(silver);
            beforeGold.SetNum(gold);
            // The after side starts equal to the before side, since no exchange values have been
            // added yet.
            afterBronze.SetNum(bronze);
            afterSilver.SetNum(silver);
            afterGold.SetNum(gold);
        }

        /// <summary>
        /// 交換予定の金額を更新する
        /// </summary>
        /// <param name="weapons"></param>
        public void UpdateDetail(List<WeaponVO> weapons)
        {
            // The before amounts are redrawn from the stored fields on every call, and only Init
            // changes those fields.
            beforeBronze.SetNum(bronze);
            beforeSilver.SetNum(silver);
            beforeGold.SetNum(gold);
            // An empty list adds zero, so the after side returns to the before amounts. For
            // example, 100 bronze held plus weapons worth 4 and 6 bronze shows 110.
            afterBronze.SetNum(weapons.Select(weaponVO => weaponVO.exchange_bronze).Sum() + bronze);
            afterSilver.SetNum(weapons.Select(weaponVO => weaponVO.exchange_silver).Sum() + silver);
            afterGold.SetNum(weapons.Select(weaponVO => weaponVO.exchange_gold).Sum() + gold);

        }
    }
}
