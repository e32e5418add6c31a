/*
 * Rebuilds the scroll list of drop-item reward cells for an enemy. Previous cells are destroyed
 * first. Then one RewardCellView per reward is created under the scroll content, scaled down, and
 * given its icon, background, frame and count.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Catalog
{
    public class CatalogEnemyDropItemsView : BaseScript
    {
        [SerializeField] private ScrollRect scrollRect;
        [SerializeField] private GameObject prefab;

        private List<RewardCellView> cells = new List<RewardCellView>();

        public void Set(List<RewardVO> rewards, SceneAssets assets)
        {
            foreach (var cell in cells)
            {
                Destroy(cell.gameObject);
            }

            cells.Clear();

            foreach (var reward in rewards)
            {
                ShowReward(reward, assets);
            }
        }

        private void ShowReward(RewardVO reward, SceneAssets assets)
        {
            var parentObj = scrollRect.content.gameObject;
            var cellView = parentObj.AddPrefab<RewardCellView>(prefab);
            cellView.transform.localScale = new Vector3(0.8f, 0.8f, 0.8f);
            // The sprite is looked up by path in the scene assets; CatalogSceneAssetsManager loads
            // the drop reward assets during its enemy detail load.
            var icon = assets.Find<Sprite>(reward.icon_path);

            cellView.Init(reward, icon);
            cellView.Show();
            cellView.ShowBg();
            cellView.ShowFrame();
            cellView.ShowNumber(reward.num, true);

            cells.Add(cellView);
        }
    }
}
