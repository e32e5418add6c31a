/*
 * Shows an achievement count as "rate/total" text with a rounded percentage, then animates an
 * image's fill toward rate/total; Init sets the values and restarts the animation.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine.UI;
using UnityEngine;

namespace Scenes.Catalog
{
	public class CatalogAchivementChildView : BaseScript
	{
		[SerializeField] Image possessionVar;
		[SerializeField] Text rateText;
		[SerializeField] Text percentText;

		float totalCount;
		float rateCount;
		float gaugePoint; 
		IEnumerator coroutine;

		public void Init(int typeTotal,int rate)
		{
			totalCount = typeTotal;
			rateCount = rate;
			rateText.text = rateCount.ToString() + "/" + totalCount.ToString();
			// For 1 of 3, 1/3 × 100 = 33.33 rounds to 33; a zero total shows 0%.
			float percent = (totalCount != 0) ? Mathf.Round((rateCount / totalCount) * 100f) : 0f;
			percentText.text = percent.ToString() + "%";
			gaugePoint = rateCount / totalCount;
			StartAniamtion();
		}

		public void StartAniamtion()
		{
			if (coroutine != null)
			{
				StopCoroutine(coroutine);
			}
			coroutine = GaugeAnim();
			StartCoroutine(coroutine);
		}
		public IEnumerator GaugeAnim()
		{
			while (possessionVar.fillAmount < gaugePoint)
			{
				// Each frame adds 1/64, so an empty gauge takes 64 frames to fill; this loop only
				// raises the fill.
				possessionVar.fillAmount += 0.015625f;
				yield return null;
			}
		}
	}
}
