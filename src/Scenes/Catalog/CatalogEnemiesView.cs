/*
 * Sets up the enemy catalog grid through the CatalogEnemyListParentView on the same GameObject,
 * and resizes its scroll area. Init hands the enemy VOs, the column count, the assets and both
 * callbacks to that parent and then shows it. SetContentHeight changes the viewport and content
 * height and then shows the list again, so it is laid out in the new size.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Catalog
{
    public class CatalogEnemiesView : BaseScript
    {
        [SerializeField] private ScrollRect rect;

        /// <summary>
        /// Looked up with GetComponent on every access, so the parent view must sit on this same
        /// GameObject.
        /// </summary>
        public CatalogEnemyListParentView listParentView { get { return GetComponent<CatalogEnemyListParentView>(); } }

        private const int COL_NUM = 6;

        public void Init(List<EnemyCatalogDetailVO> enemyVOs, SceneAssets sceneAssets, UnityAction<CatalogUnitCellView> onClick, UnityAction<CatalogUnitCellView> onInit = null)
        {
            listParentView.Init(enemyVOs, COL_NUM, sceneAssets, onInit, onClick);
            UpdateList();
        }

        public void SetContentHeight(bool isShowRegionReward)
        {
            var scrollRectSize = rect.GetComponent<RectTransform>();
            var contentSize = rect.content.GetComponent<RectTransform>();

            if(isShowRegionReward)
            {
                scrollRectSize.sizeDelta = new Vector2(840, 370);
                contentSize.sizeDelta = new Vector2(840, 370);
            }
            else
            {
                scrollRectSize.sizeDelta = new Vector2(840, 460);
                contentSize.sizeDelta = new Vector2(840, 460);
            }

            UpdateList();
        }

        public void UpdateList()
        {
            listParentView.Show();
        }
    }
}
