/*
 * Builds the rows for a table of shops: each ShopVO is paired with the texture at the same index
 * and a click callback, and the base table controller draws the rows at a fixed height. Init must
 * run before Show, because Show only redraws from the stored table data.
 */
using System;
using System.Collections.Generic;
using Shared;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;
using Shared;

namespace Scenes.Shop
{
	public class ShopListView : TableViewController<ShopInfo>
	{
		public void Init(List<ShopVO> shopVOs, List<Texture2D> textures, Action onClickChargeButton, Action<ShopVO> onClickButton)
		{
			tableData = BuildShopInfos(shopVOs, textures, onClickButton);
		}

		public void Show(bool scrollTop = true)
		{
			UpdateContents(scrollTop);
		}

		private List<ShopInfo> BuildShopInfos(List<ShopVO> shopVOs, List<Texture2D> textures, Action<ShopVO> onClickButton)
		{
			var infos = new List<ShopInfo>();
			var toggleGroup = GetComponent<ToggleGroup>();

			if (textures == null)
			{
				Debug.LogError("ShopListView.BuildShopInfos, textures == null");
				return infos;
			}

			// Textures are matched to shops by index, so if the counts differ the list is left
			// empty.
			if (textures.Count != shopVOs.Count)
			{
				Debug.LogError("ShopListView.BuildShopInfos, textures.Count != shopVOs.Count");
				return infos;
			}

			for (int i = 0; i < shopVOs.Count; i++)
			{
				var info = new ShopInfo();
				var shopVo = shopVOs[i];
				info.shopVO = shopVo;
				// Each lambda captures its own shopVo local, so a click reports that row's shop
				// and not the last one in the loop.
				info.onClick = () => onClickButton(shopVo);
				info.shopTexture = textures[i];
				info.toggleGroup = toggleGroup;
				infos.Add(info);
			}
			return infos;
		}

		protected override float CellHeightAtIndex(int index)
		{
			return 108f;
		}
	}
}
