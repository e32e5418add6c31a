/*
 * Splits the stamp list into rows of five and feeds them to the table. Each row is drawn by
 * GreetingStampListChildView at a fixed height of 130.
 */
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using Shared;

namespace Scenes.Profile
{
    public class GreetingStampListParentView : TableViewController<StampListInfo>
    {
        public void Init(List<StampVO> stamps, SceneAssets assets, System.Action<StampVO> onClickStamp)
        {
            tableData = DevideList(stamps, 5)
                .Select(stampVOs => new StampListInfo(stampVOs, assets, onClickStamp)).ToList();
            UpdateContents(true);
        }

        private List<List<StampVO>> DevideList(List<StampVO> srcList, int divideNum)
        {
            // Items are grouped by index divided by divideNum. With 12 stamps and 5 per row the
            // groups are 0-4, 5-9 and 10-11, so only the last row can be short. An empty list
            // yields no rows.
            return srcList.Select((v, i) => new { v, i }).GroupBy(v => v.i / divideNum).Select(g => g.Select(v => v.v).ToList()).ToList();
        }

        protected override float CellHeightAtIndex(int index)
        {
            return 130;
        }
    }
}
