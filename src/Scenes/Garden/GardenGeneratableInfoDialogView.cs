/*
 * Fills and shows a modal dialog describing what a garden object produces. It shows the object's
 * icon and name, a harvest sentence, the product's icon and name, the amount per interval and the
 * storage limit. Init wires the backdrop and close buttons to Hide, so it must run before the
 * dialog is first used. Show fills the fields and activates the object, and Hide clears them and
 * deactivates it.
 */
using Scenes.Item;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;

namespace Scenes.Garden
{
	public class GardenGeneratableInfoDialogView : Core.BaseScript
	{
		[SerializeField]
		private Image icon;
		[SerializeField]
		private Text objectName;
		[SerializeField]
		private Text description;
		[SerializeField]
		private ItemCellView itemCell;
		[SerializeField]
		private Text itemName;
		[SerializeField]
		private Text intervalTime;
		[SerializeField]
		private Text limitCount;
		[SerializeField]
		private Button modalButton;
		[SerializeField]
		private Button closeButton;

		[SerializeField]
		private Sprite apIconImage;
		[SerializeField]
		private Sprite rpIconImage;
		[SerializeField]
		private Sprite bronzeIconImage;

		public void Init()
		{
			modalButton.SetListener(() =>
			{
				Hide();
			});

			closeButton.SetListener(() =>
			{
				Hide();
			});
		}

		/// <summary>
		/// Branches on product_type. AP, RP and Bronze use fixed labels and serialized sprites,
		/// while Item looks up the item master by product_code and loads its icon from the scene
		/// assets. If that master is missing, the error is logged and Show returns before
		/// activating the object, so the dialog stays hidden.
		/// </summary>
		public void Show(GardenObjectVO vo, GardenAssets assets)
		{
			icon.sprite = vo.FindIcon(assets);
			objectName.text = vo.name;

			var time = CreateIntervalTime(vo.product_interval_minutes);
			// This default unit label is kept for the Item case. A product type outside the switch
			// also leaves the description and item cell untouched.
			string itemLabel = "個";

			switch (vo.product_type)
			{
				case GardenProductType.AP:
					itemLabel = "AP";
					description.text = time + "に1回[AP]を収穫できます。";
					itemCell.SetGeneratableItem(apIconImage);
					itemName.text = "AP";
					break;
				case GardenProductType.RP:
					itemLabel = "RP";
					description.text = time + "に1回[RP]を収穫できます。";
					itemCell.SetGeneratableItem(rpIconImage);
					itemName.text = "RP";
					break;
				case GardenProductType.Item:
					var itemMaster = Core.App.core.itemMasters.Find(master => master.code == vo.product_code);
					if (itemMaster == null)
					{
						Debug.LogError("GardenGeneratableInfoDialogView.Show, itemMaster == null, product_code:" + vo.product_code + "code:" + vo.code);
						return;
					}
					description.text = time + "に1回[" + itemMaster.name + "]を収穫できます。";
					itemCell.SetGeneratableItem(assets.sceneAssets.Find<Sprite>(ItemMasterVO.IconPath(itemMaster.graphic_code)));
					itemName.text = itemMaster.name;
					break;
				case GardenProductType.Bronze:
					itemLabel = "文";
					description.text = time + "に1回[文]を収穫できます。";
					itemCell.SetGeneratableItem(bronzeIconImage);
					itemName.text = "文";
					break;
			}

			// Example: product_num 3 for AP at 90 minutes gives "3AP/1時間30分".
			intervalTime.text = vo.product_num.ToString() + itemLabel + "/" + CreateIntervalTime(vo.product_interval_minutes);
			limitCount.text = "貯蓄上限:" + vo.product_limit_times.ToString() + "回分";

			gameObject.SetActive(true);
		}

		/// <summary>
		/// 収集間隔の時間を作成
		/// </summary>
		/// <returns>The interval time.</returns>
		/// <param name="minitus">モデルで指定されている間隔(分)</param>
		private string CreateIntervalTime(int minitus)
		{
			string result = string.Empty;

			var hour = 0;
			// Whole hours are split off first. For example, 150 minutes gives hour 2 with 30 left,
			// producing "2時間30分"; 120 gives "2時間" alone. Zero or negative input adds no text.
			if (minitus >= 60)
			{ 
				hour = minitus / 60;
				minitus -= (60 * hour);

				result += hour.ToString() + "時間";
			}

			if (minitus > 0)
			{
				result += minitus.ToString() + "分";
			}

			return result;
		}

		private void Hide()
		{
			itemCell.Clear();
			objectName.text = string.Empty;
			description.text = string.Empty;
			itemName.text = string.Empty;
			intervalTime.text = string.Empty;
			limitCount.text = string.Empty;
			gameObject.SetActive(false);
		}
	}
}
