/*
 * Motion tables for garden units: solo motions, unit-to-unit motions and unit-to-object motions,
 * each record with a weight. Every record turns a motion name and kind number into left-facing and
 * right-facing animation names that follow the same pattern.
 */
using System.Collections.Generic;

namespace Core.VO
{
    [System.Serializable]
    public class GardenMotionVO
    {
        public List<GardenUnitMotionVO> unit;
        public List<GardenUnitToUnitMotionVO> unit_unit;
        public List<GardenUnitToObjectMotionVO> unit_object;
    }

    [System.Serializable]
    public class GardenUnitMotionVO
    {
        public int pattern;
        public int status;
        public string unit_motion;
        public int unit_motion_kind;
        public string unit_balloon;
        public string unit_emotion;
        public int weight;

        public string unit_motion_left
        {
            // Kind is zero-padded to two digits, so motion "walk" with kind 3 gives "walk_l_03"
            // and kind 12 gives "walk_l_12"; kinds of 100 or more keep all their digits.
            get { return $"{unit_motion}_l_{unit_motion_kind:00}"; }
        }

        public string unit_motion_right
        {
            get { return $"{unit_motion}_r_{unit_motion_kind:00}"; }
        }
    }

    /// <summary>
    /// Describes a two-unit motion; fields ending in 1 belong to the first unit and fields ending
    /// in 2 to the second.
    /// </summary>
    [System.Serializable]
    public class GardenUnitToUnitMotionVO
    {
        public int unit_code1;
        public string unit_motion1;
        public string unit_balloon1;
        public string unit_emotion1;
        public int unit_motion_kind1;
        public int unit_code2;
        public string unit_motion2;
        public string unit_balloon2;
        public string unit_emotion2;
        public int unit_motion_kind2;
        public int weight;

        public string unit_motion1_left
        {
            get { return $"{unit_motion1}_l_{unit_motion_kind1:00}"; }
        }

        public string unit_motion1_right
        {
            get { return $"{unit_motion1}_r_{unit_motion_kind1:00}"; }
        }

        public string unit_motion2_left
        {
            get { return $"{unit_motion2}_l_{unit_motion_kind2:00}"; }
        }

        public string unit_motion2_right
        {
            get { return $"{unit_motion2}_r_{unit_motion_kind2:00}"; }
        }
    }

    /// <summary>
    /// Pairs one unit code with one garden object code for a motion between them.
    /// </summary>
    [System.Serializable]
    public class GardenUnitToObjectMotionVO
    {
        public int unit_code;
        public int garden_object_code;
        public string unit_motion;
        public int unit_motion_kind;
        public string unit_balloon;
        public string unit_emotion;
        public int weight;

        public string unit_motion_left
        {
            get { return $"{unit_motion}_l_{unit_motion_kind:00}"; }
        }

        public string unit_motion_right
        {
            get { return $"{unit_motion}_r_{unit_motion_kind:00}"; }
        }
    }
}
