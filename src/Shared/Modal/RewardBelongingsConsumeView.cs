/*
 * Shows a reward with its title and text and the player's charge points before and after paying
 * requirePoint; a shortfall shows the after value as 0 in red. Example: 80 held and 100 required
 * gives 0 in red.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Scenes;

namespace Shared.Modal
{
	public class RewardBelongingsConsumeView : BaseScript
	{

		[SerializeField]
		private Text titleLabel;
		[SerializeField]
		private Text contents;
		[SerializeField]
		private Number chargeBeforeNum;
		[SerializeField]
		private Number chargeAfterNum;
		[SerializeField]
		private RewardCellView rewardCell;

		public void Init(string title, string mainStr, RewardVO vo, Sprite icon, int requirePoint)
		{
			var charge = App.core.player.charge_point;
			chargeBeforeNum.SetNum(charge.Point, uint.MaxValue, 0);

			var point = charge.Point - requirePoint;
			if (point < 0)
			{ //足りてないので赤色表示
				chargeAfterNum.SetNum(0, 0xF13333FFu, 0);
			}
			else
			{
				chargeAfterNum.SetNum(point, uint.MaxValue, 0);
			}

			titleLabel.text = title;
			contents.text = mainStr;

			rewardCell.Init(vo, icon);
			rewardCell.ShowBg();
			rewardCell.ShowFrame();
		}
	}
}
