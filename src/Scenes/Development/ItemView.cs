/*
 * Table view of unit records. Init replaces the data and refreshes the table, and every row uses
 * the same serialized height.
 */
using UnityEngine;
using Core.VO;
using UnityEngine.UI;
using System.Collections.Generic;
using Shared;

namespace Scenes.Development
{
	public class ItemView: TableViewController<UnitVO>
	{
		[SerializeField]
		private float _cellHeightAtIndex = 108f;

		public void Init(List<UnitVO> vos)
		{
			tableData = vos;
			this.UpdateContents(true);
		}

		protected override float CellHeightAtIndex(int index)
		{
			return this._cellHeightAtIndex;
		}
	}
}
