/*
 * Detail response for one dungeon: its reward, possible drops, achievements and death timer turn.
 */
using System;
using System.Collections.Generic;

namespace Core.VO
{
    [Serializable]
    public class DungeonDetailVO: BaseVO
    {
        public RewardVO reward;
        public List<RewardVO> drops;
        public List<DungeonAchievementVO> dungeon_achievements;
        public int death_timer_turn;
    }
}
