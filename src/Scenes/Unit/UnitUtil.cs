using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using System.Collections.Generic;

namespace Scenes.Unit
{
	public class UnitUtil
	{
		static public void SetExpSlider(Image bar, int level, int maxLevel, int exp)
		{
			// The bar is empty at max level or with no experience.
			if (level < maxLevel && exp > 0)
			{
				int nextExp = UnitExpMasterVO.MaxExp(level, maxLevel);
				// Fill is exp over MaxExp for this level; for example 30 of 120 gives 0.25.
				bar.fillAmount = (float)exp / (float)nextExp;
			}
			else
			{
				bar.fillAmount = 0;
			}
		}

		static public string GetFromLevelText(int level, int maxLevel)
		{
			return ("Lv.").Resize(20) + level.ToString().Resize(22) + ("/").Resize(22) + maxLevel.ToString().Resize(22);
		}

		static public string GetToLevelText(int level, int maxLevel)
		{
			return ("Lv.").Resize(20) + level.ToString().Resize(22) + ("/").Resize(22) + maxLevel.ToString().Resize(22);
		}

		static public string GetGetExpText(int exp)
		{
			return ("獲得  ").Resize(20) + exp.ToString().Resize(24);
		}

		static public string GetNextExpLabelText(int nextLevel)
		{
			return "Lv. " + nextLevel + ("まで").Resize(20);
		}

		static public void ShowEvolves(
			List<Image> targets,
			int evolvedNum,
			int maxEvolveNum,
			bool showGlow = false)
		{
			foreach (var eT in targets)
			{
				eT.gameObject.SetActive(false);
				eT.gameObject.FindDeep<Image>("Fill", true).SetActive(false);
				eT.gameObject.FindDeep<Image>("Glow", true).SetActive(false);
			}

			// targets must hold at least maxEvolveNum images.
			for (int i = 0; i < maxEvolveNum; i++)
			{
				targets[i].gameObject.SetActive(true);
				if (evolvedNum > i)
				{
					targets[i].gameObject.FindDeep<Image>("Fill", true).SetActive(true);
				}
			}

			// Lights the next slot; evolvedNum must be a valid index, so it must be below
			// targets.Count.
			if (showGlow)
			{
				targets[evolvedNum].gameObject.FindDeep<Image>("Fill", true).SetActive(true);
				targets[evolvedNum].gameObject.FindDeep<Image>("Glow", true).SetActive(true);
			}
		}
	}
}
