/*
 * Describes a resource the player is about to spend and builds the text shown for it.
 * ConvertForView splits each charge-point entry into a free line and a paid line, using the
 * player's current balances from App.core.player; other kinds pass through unchanged. BuildText
 * then lists only the lines with a positive amount.
 */
using System;
using System.Linq;
using System.Collections.Generic;

namespace Core.VO
{
	[Serializable]
	public class ResourceConsumeVO : BaseVO
	{
		public RewardVO content;
		public int num;
		public int own_num;
		public bool paid;
		public bool converted;

		public string paidOrFreeText { get { return paid ? "有償" : "無償"; } }

		public static ResourceConsumeVO Build(RewardVO content, int num, int own_num, bool paid = false)
		{
			var vo = new ResourceConsumeVO();
			vo.content = content;
			vo.num = num;
			vo.own_num = own_num;
			vo.paid = paid;
			return vo;
		}

		public static List<ResourceConsumeVO> ConvertForView(List<ResourceConsumeVO> origin)
		{
			var convertedList = new List<ResourceConsumeVO>();
			foreach (var originVO in origin)
			{
				convertedList.AddRange(Convert(originVO));
			}
			return convertedList;
		}

		private static List<ResourceConsumeVO> Convert(ResourceConsumeVO originVO)
		{
			if (originVO.content.content_type != RewardType.ChargePoint || originVO.converted)
			{
				// Entries that are not charge points, or were already converted, pass through
				// unchanged; they are flagged so a later pass will not split them again.
				originVO.converted = true;
				return new List<ResourceConsumeVO>(){originVO};
			}

			var freeVO = Build(originVO.content.Clone(), 0, App.core.player.charge_point.free_point, false);
			var paidVO = Build(originVO.content.Clone(), 0, App.core.player.charge_point.paid_point, true);
			freeVO.converted = true;
			paidVO.converted = true;

			if (originVO.paid)
			{
				freeVO.num = 0;
				paidVO.num = originVO.num;
			}
			else
			{
				var diff = freeVO.own_num - originVO.num;
				freeVO.num = freeVO.own_num - Math.Max(0, diff);
				paidVO.num = Math.Abs(Math.Min(0, diff));
			}

			return new List<ResourceConsumeVO>(){freeVO, paidVO};
		}

		public static string BuildText(ResourceConsumeVO vo)
		{
			return BuildText(Convert(vo));
		}

		public static string BuildText(List<ResourceConsumeVO> vos)
		{
			var text = string.Empty;
			foreach (var vo in vos.Where(vo => vo.num > 0))
			{
				text += vo.GetNameWithNum() + "\n";
			}
			return text;
		}

		public string GetNameWithNum()
		{
			if (content.content_type == Core.RewardType.ChargePoint)
			{
				return content.name + "<color=#EF353CFF>(" + paidOrFreeText + ")</color>" + " x " + num.ToString();
			}
			else
			{
				return String.Format("{0} x {1}", content.name, num);				
			}
		}
	}
}
