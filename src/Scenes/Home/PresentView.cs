/*
 * Lists PresentInfo rows in a table whose rows are all 96 units tall, and reports whether any row
 * rewards charge points.
 */
using System.Collections.Generic;
using Shared;
using Core;

namespace Scenes.Home
{
  // PresentCellViewを表示する
  public class PresentView : TableViewController<PresentInfo>
  {
    // 表示するデータを渡して表示を生成する
    public void Init(List<PresentInfo> tableData)
    {
      this.tableData = tableData;
      UpdateContents();
    }

    // Cellの縦の長さ
    protected override float CellHeightAtIndex(int index)
    {
      return 96.0f;
    }

    // チャージポイントを含むか調査
    public bool ContainsChargePoint()
    {
      // An empty list gives false.
      return tableData.Exists(data => data.present.reward.content_type == RewardType.ChargePoint);
    }
  }
}
