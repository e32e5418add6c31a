/*
 * Shows a number in one of three styles by comparing it with the base value set by Init: white
 * when equal, red when greater and blue when less, with the other two reset.
 */
namespace Scenes.Deck
{
    using Core;
    using Shared;
    using UnityEngine;

    public class ComparedNumber : BaseScript
    {
        [SerializeField] Number whiteNumber = null;
        [SerializeField] Number redNumber = null;
        [SerializeField] Number blueNumber = null;

        int baseNum;

        public void Init(int baseNum)
        {
            this.baseNum = baseNum;
        }

        public void SetNum(int num)
        {
            if(num == baseNum)
            {
                redNumber.Reset();
                blueNumber.Reset();
                whiteNumber.SetNum(num, uint.MaxValue, 0);
            }
            else if(num > baseNum)
            {
                whiteNumber.Reset();
                blueNumber.Reset();
                redNumber.SetNum(num, uint.MaxValue, 0);
            }
            else
            {
                whiteNumber.Reset();
                redNumber.Reset();
                blueNumber.SetNum(num, uint.MaxValue, 0);
            }
        }
    }
}
