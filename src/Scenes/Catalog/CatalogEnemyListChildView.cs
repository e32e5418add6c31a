/*
 * Fills one row of the enemy grid from a group of enemies and their face icons. Each cell in the
 * row takes the enemy at the same index when there is one. The remaining cells are cleared and
 * hidden, so a row with six cells and four enemies hides cells 4 and 5.
 */
using System.Collections.Generic;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace Scenes.Catalog
{
    public class CatalogEnemyListChildView : Shared.TableViewCell<CatalogEnemyListInfo>
    {
        [SerializeField] private List<CatalogUnitCellView> cells;

        public override void UpdateContent(CatalogEnemyListInfo info)
        {
            for (var i = 0; i < cells.Count; i++)
            {
                var characterView = cells[i].GetComponent<CatalogUnitCellView>();
                if (info.enemies.Count > i)
                {
                    // faceIcons is read at the same index, so it needs at least as many entries as
                    // enemies.
                    characterView.SetEnemyData(info.enemies[i], info.faceIcons[i], info.onInit, info.onClick);
                    if (info.onInit != null) { info.onInit(characterView); }
                    characterView.SetActive(true);
                }
                else
                {
                    characterView.Clear();
                    characterView.SetActive(false);
                }
            }
        }
    }

    public class CatalogEnemyListInfo
    {
        public List<EnemyCatalogDetailVO> enemies;
        public List<Sprite> faceIcons;
        public UnityAction<CatalogUnitCellView> onInit;
        public UnityAction<CatalogUnitCellView> onClick;

        /// <summary>
        /// The constructor leaves onInit and onClick null; callers assign them to the fields
        /// directly.
        /// </summary>
        public CatalogEnemyListInfo(List<EnemyCatalogDetailVO> enemies, List<Sprite> faceIcons)
        {
            this.enemies = enemies;
            this.faceIcons = faceIcons;
        }
    }
}
