/*
 * Feeds the enemy's dungeon list into a table with a fixed row height of 64. Rows are sorted by
 * ascending dungeon code, and each row's click goes to the scene's OnClickDungeonCell.
 */
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Catalog
{
    public class CatalogEnemyDungeonsView : TableViewController<CatalogEnemyDungeonsInfo>
    {
        private CatalogScene scene;

        protected override float CellHeightAtIndex(int index)
        {
            return 64f;
        }

        public void Show(CatalogScene scene, List<DungeonVO> dungeonsList)
        {
            this.scene = scene;

            var infoList = dungeonsList.Select(i => new CatalogEnemyDungeonsInfo(i, scene.OnClickDungeonCell)).OrderBy(i => i.dungeonVO.code).ToList();
            this.tableData = infoList;
            UpdateContents(false);
        }
    }
}
