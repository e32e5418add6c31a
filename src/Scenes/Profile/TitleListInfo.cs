using System.Collections.Generic;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.Profile
{
    /// <summary>
    /// One row of the title list: up to five titles with their sprites, the title in use and the
    /// picked one.
    /// </summary>
    public class TitleListInfo
    {
        public List<TitleVO> titleVOs;
        public List<Sprite> icons;
        public UnityAction<TitleListCellView> onClick;
        public int currentId;
        public int selectedId;

        public TitleListInfo(List<TitleVO> titleVOs, List<Sprite> icons, UnityAction<TitleListCellView> onClick, int currentId, int selectedId)
        {
            this.titleVOs = titleVOs;
            this.icons = icons;
            this.onClick = onClick;
            this.currentId = currentId;
            this.selectedId = selectedId;
        }
    }
}
