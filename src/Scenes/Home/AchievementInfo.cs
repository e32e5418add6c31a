/*
 * Data for one achievement row. timeLimit is ready-made text that the cell hides when empty, and
 * callback receives the achievement id when the row's button is pressed.
 */
using Core.VO;
using System;

namespace Scenes.Home
{
    public class AchievementInfo
    {
        public AchievementVO achievement;
        public SceneAssets assets;
        public string timeLimit;
        public Action<int> callback;

        public AchievementInfo(SceneAssets assets, AchievementVO achievement, string timeLimit, Action<int> callback)
        {
            this.assets = assets;
            this.achievement = achievement;
            this.timeLimit = timeLimit;
            this.callback = callback;
        }
    }
}
