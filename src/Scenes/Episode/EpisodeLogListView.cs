/*
 * Table controller for the backlog. Refresh replaces the data with the given list, sets the base
 * class's inverse flag and reloads the contents. Every row is a fixed 100 units tall.
 */
using System.Collections.Generic;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Episode {
    public class EpisodeLogListView : TableViewController<EpisodeLogInfo> {
        public void Refresh(List<EpisodeLogInfo> tableData) {
            this.tableData = tableData;
            inverse        = true;
            this.UpdateContents(true);
        }

        protected override float CellHeightAtIndex(int index) {
            return 100f;
        }
    }
}
