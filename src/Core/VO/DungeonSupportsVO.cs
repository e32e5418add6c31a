/*
 * Response for a dungeon's support candidates, kept as separate player and NPC lists that share
 * the DungeonSupportVO shape. Each candidate carries its first unit plus summary numbers: power
 * totals, icon type counts and per-attribute counts.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Core.VO
{
    [Serializable]
    public class DungeonSupportsVO : BaseVO
    {
        public List<DungeonSupportVO> supports;
        public List<DungeonSupportVO> npcs;
    }


    [Serializable]
    public class DungeonSupportVO : BaseVO
    {
        public int player_id;
        public string name;
        public int rank;
        public TitleVO title;
        public string comment;
        public int deck_id;
        /// <summary>
        /// npc_code sits alongside player_id, so one type can describe entries of both supports and
        /// npcs.
        /// </summary>
        public int npc_code;

        public UnitVO first_unit;
        public PowersVO powers;
        public IconTypesVO icon_types;
        public AttrTypesVO attribute_types;

        public bool friend_flg;
        public bool real_player_flg;
    }

    [Serializable]
    public class PowersVO : BaseVO
    {
        public int deck_power;
        public int power;
        public int hp;
    }

    [Serializable]
    public class IconTypesVO : BaseVO
    {
        public int attack;
        public int heal;
        public int buff;
        public int debuff;
    }

    [Serializable]
    public class AttrTypesVO : BaseVO
    {
        public int red;
        public int blue;
        public int green;
    }
}
