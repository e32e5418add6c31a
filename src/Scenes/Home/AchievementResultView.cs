/*
 * Result list: Init replaces the rows and redraws from the top, and every row is 73 units high.
 */
using System.Collections.Generic;
using Shared;

namespace Scenes.Home
{
    public class AchievementResultView : TableViewController<AchievementResultInfo>
    {
        public void Init(List<AchievementResultInfo> tableData)
        {
            this.tableData = tableData;
            this.UpdateContents(true);
        }

        protected override float CellHeightAtIndex(int index)
        {
            return 73;
        }
    }
}
