/*
 * Fills one shop tab cell from a ShopInfo and puts its toggle in the shared ToggleGroup, so at
 * most one shop tab is on.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
	public class ShopListCellView : Shared.TableViewCell<ShopInfo>
	{
		[SerializeField]
		ShopToggleButtonView _toggleButton;

		public override void UpdateContent(ShopInfo itemData)
		{
            _toggleButton.Init(itemData.shopVO.description, itemData.onClick, itemData.shopTexture);
            _toggleButton.GetComponent<Toggle>().group = itemData.toggleGroup;
		}
	}
}
