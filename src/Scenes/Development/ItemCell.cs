/*
 * Table cell whose label shows the unit's code.
 */
using UnityEngine;
using Core.VO;
using UnityEngine.UI;
using Shared;

namespace Scenes.Development
{
	public class ItemCell: TableViewCell<UnitVO>
	{
		[SerializeField]
		private Text unitName;

		public override void UpdateContent(UnitVO itemData)
		{
			this.unitName.text = itemData.code.ToString();
		}
	}
}
