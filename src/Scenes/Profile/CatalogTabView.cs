/*
 * Fills a profile tab with three collection statistics: units, weapons and stories. Each shows an
 * owned/total count and a rounded completion percentage, and each has a catalog button wired to
 * load a catalog scene. Init must run before Show so that the texts and listeners are set. Show
 * and Hide only toggle the object.
 */
using Shared;
using Core.VO;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Profile
{
    public class CatalogTabView : MonoBehaviour
    {
        [SerializeField]
        private Text unitCount = null;

        [SerializeField]
        private Text unitPercent = null;

        [SerializeField]
        private Button unitCatalogButton = null;

        [SerializeField]
        private Text weaponCount = null;

        [SerializeField]
        private Text weaponPercent = null;

        [SerializeField]
        private Button weaponCatalogButton = null;

        [SerializeField]
        private Text storyCount = null;

        [SerializeField]
        private Text storyPercent = null;

        [SerializeField]
        private Button storyCatalogButton = null;

        public void Init(CatalogNumVO vo)
        {
            unitCount.text = vo.unit_num.ToString() + "/" + vo.total_unit_num.ToString();
            // The float cast avoids integer division. With 37 of 120 units the ratio is about
            // 0.308, and times 100 gives 30.83, which the "##0" format prints as 31. A zero total
            // divides as a float, so it shows a non-finite value instead of throwing.
            unitPercent.text = String.Format("達成率 {0:##0}％", (float)(vo.unit_num/ ((float)vo.total_unit_num))*100);
            unitCatalogButton.SetListener(Scenes.Catalog.CatalogScene.Load);
            weaponCount.text = vo.weapon_num.ToString() + "/" + vo.total_weapon_num.ToString();
            weaponPercent.text = String.Format("達成率 {0:##0}％", (float)(vo.weapon_num / ((float)vo.total_weapon_num)) * 100);
            weaponCatalogButton.SetListener(Scenes.Catalog.WeaponCatalogScene.Load);
            storyCount.text = vo.story_num.ToString() + "/" + vo.total_story_num.ToString();
            storyPercent.text = String.Format("達成率 {0:##0}％", (float)(vo.story_num / ((float)vo.total_story_num)) * 100);
            storyCatalogButton.SetListener(Scenes.Catalog.CatalogScene.Load);
        }

        /// <summary>
        /// Show and Hide change only the active state, so the texts filled by Init stay as they are
        /// across hides.
        /// </summary>
        public void Show()
        {
            this.SetActive(true);
        }
        public void Hide()
        {
            this.SetActive(false);
        }
    }
}
