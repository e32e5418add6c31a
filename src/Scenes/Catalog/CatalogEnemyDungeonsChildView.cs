/*
 * Defines one row of the enemy's dungeon table and the data it is built from. Each row shows the
 * dungeon's name and, when a callback is present, calls it with that dungeon on a button click.
 */
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Catalog
{
    public class CatalogEnemyDungeonsChildView : TableViewCell<CatalogEnemyDungeonsInfo>
    {
        [SerializeField] private Text serif;
        [SerializeField] private Button button;

        public override void UpdateContent(CatalogEnemyDungeonsInfo info)
        {
            serif.text = info.dungeonVO.name;
            // The lambda captures this info, so a reused cell reports the dungeon it currently
            // shows.
            if (info.onClick != null) button.SetListener(() => { info.onClick(info.dungeonVO); });
        }
    }

    public class CatalogEnemyDungeonsInfo
    {
        public DungeonVO dungeonVO;

        public UnityEngine.Events.UnityAction<DungeonVO> onClick;

        public CatalogEnemyDungeonsInfo(DungeonVO dungeonVO, UnityEngine.Events.UnityAction<DungeonVO> onClick)
        {
            this.dungeonVO = dungeonVO;
            this.onClick = onClick;
        }
    }
}
