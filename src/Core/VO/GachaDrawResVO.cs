/*
 * Result of one gacha draw, including per-item results, tutorial state, the button used and the
 * charge point balance. Each result decides which reward to show. The response then turns the unit
 * rewards among those into asset names for illustration and name images.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AssetBundles;

namespace Core.VO
{
    [Serializable]
    public class GachaDrawResVO : BaseVO
    {
        public List<GachaResultVO> results;
        public TutorialVO tutorial;
        public GachaButtonVO button;
        public ChargePointVO charge_point;

        /// <summary>
        /// Both asset name lists come from the same filtered sequence, so index i in one matches
        /// index i in the other.
        /// </summary>
        public List<string> GetCharIllustrationAssetNames()
        {
            return GetRewardsOf(RewardType.Unit)
                .Select(r => UnitVO.IllustrationPath(r.avatar_code)).ToList();
        }

        public List<string> GetCharNameAssetNames()
        {
            return GetRewardsOf(RewardType.Unit)
                .Select(r => UnitVO.SummonNamePath(r.code)).ToList();
        }

        /// <summary>
        /// Filters on the reward chosen for display, so a drawn unit whose converted reward is not
        /// a unit drops out.
        /// </summary>
        private IEnumerable<RewardVO> GetRewardsOf(RewardType type)
        {
            return results.Select(r => r.GetRewardForView())
                .Where(r => r.content_type == type);
        }
    }

    [Serializable]
    public class GachaResultVO : RewardAddResultVO
    {
        public List<GachaBonusVO> bonuses;

        /// <summary>
        /// Without a conversion, the original reward shows. With one, the four garden reward types
        /// still show the original, and any other type shows the converted reward. For example, a
        /// Unit reward with a converted_reward shows the converted one, while a GardenWall reward
        /// shows itself.
        /// </summary>
        public RewardVO GetRewardForView()
        {
            if (converted_reward.IsNull())
            {
                return reward;
            }
            else
            {
                if (reward.content_type == RewardType.GardenObject)
                {
                    return reward;
                }
                
                if (reward.content_type == RewardType.GardenBackground)
                {
                    return reward;
                }
                
                if (reward.content_type == RewardType.GardenWall)
                {
                    return reward;
                }
                
                if (reward.content_type == RewardType.GardenFloor)
                {
                    return reward;
                }
                
                return converted_reward;
            }
        }
    }

    [Serializable]
    public class GachaBonusVO : BaseVO
    {
        public RewardVO reward;
    }

    [Serializable]
    public class RewardAddResultVO : BaseVO
    {
        public RewardVO reward;
        public RewardVO converted_reward;
        public RarityType before_rarity_type;
        public RarityType after_rarity_type;
        public int before_max_level;
        public int after_max_level;
        public bool exceeded;

        /// <summary>
        /// A unit counts as new only when there was no conversion and no prior rarity.
        /// </summary>
        public bool IsNewUnit()
        {
            if (!converted_reward.IsNull()) { return false; }
            if (before_rarity_type != RarityType.Null) { return false; }
            return reward.content_type == RewardType.Unit;
        }

        /// <summary>
        /// Evolved means the unit already had a rarity before this addition; conversion is not
        /// checked here.
        /// </summary>
        public bool HasUnitEvolved()
        {
            if (before_rarity_type == RarityType.Null) { return false; }
            return reward.content_type == RewardType.Unit;
        }
    }
}
