/*
 * Renders one table row of up to five stamp cells from a StampListInfo. It activates one cell per
 * stamp and hides the unused slots.
 */
using System.Collections.Generic;
using Shared;
using UnityEngine;

namespace Scenes.Profile
{
    public class GreetingStampListChildView : TableViewCell<StampListInfo>
    {
        [SerializeField]
        private List<SetStampCell> stampCells = null;

        public override void UpdateContent(StampListInfo info)
        {
            for (int i = 0; i < 5; i++)
            {
                if (info.stampVOs.Count > i)
                {
                    // Each cell's click forwards its stamp to the row's handler. info.icons is
                    // indexed alongside stampVOs, so it needs at least as many entries, and
                    // stampCells needs five.
                    stampCells[i].Init(info.stampVOs[i], info.icons[i], info.selectedStampId, cell => info.onClick(cell.stamp));
                    stampCells[i].SetActive(true);
                }
                else
                {
                    stampCells[i].SetActive(false);
                }
            }
        }

        private ProfileScene scene { get { return GetComponentInParent<ProfileScene>(); } }
    }
}
