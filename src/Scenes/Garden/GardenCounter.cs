/*
 * Shows the unit count and the object count as "num/max" text, for example "3/10".
 */
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Scenes.Garden
{
    public class GardenCounter : BaseScript
    {
        [SerializeField] Text unitNum;
        [SerializeField] Text objNum;

        public void SetUnitNum(int num, int max)
        {
            unitNum.text = num + "/" + max;
        }

        public void SetObjectNum(int num, int max)
        {
            objNum.text = num + "/" + max;
        }
    }
}
