/*
 * Pairs a reward with the scene assets its row uses to look up the icon.
 */
using Core;
using Core.VO;

namespace Scenes.Home
{
    public class AchievementResultInfo
    {
        public SceneAssets assets;
        public RewardVO reward;

        public AchievementResultInfo(SceneAssets assets, RewardVO reward)
        {
            this.assets = assets;
            this.reward = reward;
        }
    }
}
