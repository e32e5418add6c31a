/*
 * Response shapes for unit screens. They cover the unit list with its experience tables and
 * per-color experience multipliers, and the page and result data for composing, evolving,
 * customizing and skin views. Only the compose page derives data on the client, by filtering its
 * items down to experience items.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Core.VO
{
    /// <summary>
    /// ユニットVO
    /// </summary>
    [Serializable]
    public class UnitsResVO : BaseVO
    {
        public List<UnitVO> units;
        public List<UnitExpMasterVO> unit_exp_masters;
        /// <summary>
        /// The multipliers for red, blue and green experience come back together with the unit
        /// list.
        /// </summary>
        public UnitExpEnhancementsVO exp_enhancements;
        public DeckVO selected_deck;
    }

    [Serializable]
    public class UnitExpEnhancementsVO : BaseVO
    {
        public float red_exp_up_ratio;
        public float blue_exp_up_ratio;
        public float green_exp_up_ratio;
    }


    /// <summary>
    /// [GET] 合成ページ取得
    /// </summary>
    [Serializable]
    public class UnitShowComposeResVO : BaseVO
    {
        public UnitVO unit;
        public List<UnitLevelMasterVO> unit_level_masters;
        public List<ItemVO> items;
        /// <summary>
        /// Filters `items` on each read to those whose `IsExpType` returns true, and builds a new
        /// list each time. `items` must be non-null.
        /// </summary>
        public List<ItemVO> compose_items { get { return items.Where(i => i.IsExpType()).ToList(); } }
    }

    /// <summary>
    /// [POST] 合成実行
    /// </summary>
    [Serializable]
    public class UnitComposeResVO : BaseVO
    {
        public UnitVO unit;
        public int add_exp;
    }

    /// <summary>
    /// [GET] 進化ページ取得
    /// </summary>
    [Serializable]
    public class UnitShowEvolveResVO : BaseVO
    {
        public UnitVO unit;
        public List<ItemVO> items;
        /// <summary>
        /// The server sends this as its own list, next to `items`. It is not derived on the client
        /// the way `compose_items` is.
        /// </summary>
        public List<ItemVO> evolve_items;
    }

    /// <summary>
    /// [POST] 進化実行
    /// </summary>
    [Serializable]
    public class UnitEvolveResVO : BaseVO
    {
        public UnitVO unit;
    }

    /// <summary>
    /// [GET] カスタムページ取得
    /// </summary>
    [Serializable]
    public class UnitShowCustomResVO : BaseVO
    {
        public UnitVO unit;
        public List<ItemVO> items;
        public CurrencyVO currency;
        public int max_row;
        public List<UnitCustomMasterVO> customs;
    }

    /// <summary>
    /// [GET] Imageページ取得
    /// </summary>
    [Serializable]
    public class UnitShowSkinResVO : BaseVO
    {
        public UnitVO unit;
    }
}
