/*
 * Serves as a lookup that maps a unit's IconType to a frame sprite and a background colour, using
 * the enum's integer value as the list index.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using Core.VO;

namespace Scenes.Profile
{
    public class DeckUnitCellIcon : BaseScript
    {
        [SerializeField]
        private List<Sprite> frames = null;

        [SerializeField]
        private List<DeckUnitCellView> cells = null;

        /// <summary>
        /// Index 0 is white. Any IconType whose integer value is 5 or more falls outside this
        /// five-entry list and throws, and frames needs a matching entry per type.
        /// </summary>
        private List<Color> bgColors = new List<Color>() {
            Color.white,
            new Color32(246, 189, 189, 255),
            new Color32(201, 237, 154, 255),
            new Color32(255, 230, 166, 255),
            new Color32(191, 221, 242, 255)
        };

        public Sprite UnitIconFrame(IconType iconType)
        {
            return frames[(int)iconType];
        }

        public Color UnitIconBgColor(IconType iconType)
        {
            return bgColors[(int)iconType];
        }
    }
}
