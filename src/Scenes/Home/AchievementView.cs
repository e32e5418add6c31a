/*
 * Achievement list: Show replaces the rows and redraws from the top, and every row is 106 units
 * high.
 */
using Shared;
using System.Collections.Generic;
using UnityEngine;

namespace Scenes.Home
{
    public class AchievementView : TableViewController<AchievementInfo>
    {
        public void Show(List<AchievementInfo> tableData)
        {
            this.tableData = tableData;
            this.UpdateContents(true);
        }

        protected override float CellHeightAtIndex(int index)
        {
            return 106;
        }
    }
}
