/*
 * Static helpers around CriAtom: setting volume per category, and logging the ACF categories and
 * the cues of a loaded sheet for debugging.
 */
using System.Linq;
using UnityEngine;

namespace Jalriren.Cri
{
	public class CriUtil
	{
		//カテゴリごとに再生ボリュームを設定する。
		public static void SetVolume(float master, float bgm, float se, float voice)
		{
			CriAtom.SetCategoryVolume(CriConsts.CategoryBgm, master * bgm);
			CriAtom.SetCategoryVolume(CriConsts.CategorySe, master * se);
			CriAtom.SetCategoryVolume(CriConsts.CategoryVoice, master * voice);
		}

		public static void GetCategoriesInfo()
		{
            int categoryNum = CriAtomExAcfDebug.GetNumCategories();
            Debug.Log("CriUtil.GetCateriesInfo, categoryNum: " + categoryNum);
            CriAtomExAcfDebug.CategoryInfo categoryInfo = new CriAtomExAcfDebug.CategoryInfo();
            // Indices whose lookup returns false are skipped without logging, and the same info
            // struct is reused for every index.
            for (ushort i = 0; i < categoryNum; i++)
            {
                bool ret = CriAtomExAcfDebug.GetCategoryInfoByIndex(i, ref categoryInfo);
                if (ret)
                {
                    Debug.Log("CategoryName:" + categoryInfo.name + " GroupNo:" + categoryInfo.groupNo + " ID:" + categoryInfo.id);
                }
            }
		}
		
		public static void GetCueSheetInfo(string cueSheetName)
		{
			var acb = CriAtom.GetAcb(cueSheetName);
			if (acb == null)
			{
				Debug.LogError("CriUtil.GetCueSheetInfo, acb == null, cueSheetName:" + cueSheetName);
				return;
			}
			// Logs one line per cue, giving its ID, priority and name.
			var cueInfos = acb.GetCueInfoList();
			var cueInfoStr = cueInfos.Select(i => $"id:{i.id} prio:{i.priority} name:{i.name}").ToArray();
			Debug.Log("CriUtil.GetCueSheetInfo, cueSheetName:" + cueSheetName + "\n" + string.Join("\n", cueInfoStr));
		}

	}
}
