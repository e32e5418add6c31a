/*
 * Fills the bar with num/achieve_num, capped at 1, and shows the raw "num/achieve_num" text.
 * Example: 3 of 10 gives 0.3, and 12 of 10 gives a full bar while the text still reads 12/10.
 */
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Home
{
    public class AchievementProgressBar : BaseScript
    {
        [SerializeField]
        private Image bar;
        [SerializeField]
        private Number progressNum;

        public void SetData(AchievementVO vo)
        {
            // 進捗を反映
            if (vo.num >= vo.achieve_num)
            {
                bar.fillAmount = 1;
            }
            else
            {
                bar.fillAmount = (float)vo.num / (float)vo.achieve_num;
            }
            progressNum.SetNumStr(string.Format("{0}/{1}", vo.num, vo.achieve_num));
        }
    }
}
