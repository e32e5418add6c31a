/*
 * Shows one dungeon achievement line, switching its icon and text colour on completion.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using Core.VO;
using Core;

namespace Scenes.Dungeon
{
    public class DungeonAchievementCell : Core.BaseScript
    {
        [SerializeField] Image icon;
        [SerializeField] Text description;
        [SerializeField] List<Sprite> achievementIcons;

        public void Init(DungeonAchievementVO vo)
        {
            // achievementIcons must hold at least two sprites: entry 0 is used for completed
            // achievements and entry 1 for the rest.
            this.icon.sprite = vo.isCompleted ? this.achievementIcons[0] : this.achievementIcons[1];
            this.description.text = vo.description;
            this.description.color = vo.isCompleted ? 842150655u.ToColor() : 2946064639u.ToColor();
        }
    }
}
