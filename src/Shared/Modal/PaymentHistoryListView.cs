/*
 * Table of payment history rows; Init replaces the data and refreshes, with every row a fixed 60
 * units high.
 */
using System.Collections.Generic;
using UnityEngine;
using Core.VO;

namespace Shared.Modal
{
	public class PaymentHistoryListView : TableViewController<PaymentHistoryVO>
	{
		public void Init(List<PaymentHistoryVO> vos)
		{
			tableData = vos;
			UpdateContents(true);
		}

		protected override float CellHeightAtIndex(int index) => 60;
	}
}
