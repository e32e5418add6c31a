/*
 * Static helpers that draw weapon progress: the experience gauge fill, a level label and the row
 * of evolve markers.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;

namespace Scenes.Weapon {
	public class WeaponUtil {
		/// <summary>
		///  経験値ゲージをセットする
		/// </summary>
		/// <param name="level">レベル</param>
		/// <param name="maxLevel">最大レベル</param>
		/// <param name="exp">経験値</param>
		public static void SetExpSlider(Image bar, int level, int maxLevel, int exp) {
			// Empty at max level or with no experience; otherwise fill is exp over the level's max
			// experience, cast to float to avoid integer division, e.g. 30 of 120 gives 0.25.
			if (level < maxLevel && exp > 0) {
				int max_exp = WeaponExpMasterVO.MaxExp(level, maxLevel);
				bar.fillAmount = exp / (float) max_exp;
			} else {
				bar.fillAmount = 0f;
			}
		}

		/// <summary>
		///  レベルテキストを作る
		/// </summary>
		/// <param name="level">レベル</param>
		/// <param name="maxLevel">最大レベル</param>
		public static string GetFromLevelText(int level, int maxLevel) {
			return "<size=22>Lv.</size>" + "<size=26>" + level + "/" + maxLevel + "</size>";
		}

		/// <summary>
		///  レベルテキストを作る
		/// </summary>
		/// <param name="level">レベル</param>
		/// <param name="maxLevel">最大レベル</param>
		public static string GetToLevelText(int level, int maxLevel) {
			return "<size=22>Lv.</size>" + "<size=26>" + level + "/" + maxLevel + "</size>";
		}

		/// <summary>
		///  魔力の輝きを制御する
		/// </summary>
		/// <param name="targets">武器のリスト</param>
		/// <param name="evolvedNum">武器の進化段階</param>
		/// <param name="maxEvolveNum">武器の進化限界まで出来る段階</param>
		/// <param name="glowNum">光らせる段階</param>
		public static void ShowEvolves(List<Image> targets, int evolvedNum, int maxEvolveNum, int glowNum = 0) {
			// Everything is hidden first, so the loops below only switch things on.
			foreach (Image target in targets) {
				target.SetActive(false);
				target.gameObject.FindDeep<Image>("Fill", true).SetActive(false);
				target.gameObject.FindDeep<Image>("Glow", true).SetActive(false);
			}
			// Requires at least maxEvolveNum targets.
			for (int i = 0; i < maxEvolveNum; i++) {
				targets[i].SetActive(true);
				if (evolvedNum > i) {
					targets[i].gameObject.FindDeep<Image>("Fill", true).SetActive(true);
				}
			}
			// Lights the last glowNum evolved slots, e.g. evolvedNum 3 and glowNum 2 lights
			// indices 1 and 2; glowNum must not exceed evolvedNum.
			for (int i = glowNum; i > 0; i--) {
				targets[evolvedNum - i].gameObject.FindDeep<Image>("Fill", true).SetActive(true);
				targets[evolvedNum - i].gameObject.FindDeep<Image>("Glow", true).SetActive(true);
			}
		}
	}
}
