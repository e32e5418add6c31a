using System;
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using UnityEngine;

namespace Scenes.Profile
{
    /// <summary>
    /// One row of the stamp list: up to five stamps with their sprites, looked up once here.
    /// </summary>
    public class StampListInfo
    {
        public List<StampVO> stampVOs;
        public List<Sprite> icons;
        public int selectedStampId;
        public Action<StampVO> onClick;

        public StampListInfo(List<StampVO> stampVOs, SceneAssets assets, Action<StampVO> onClick)
        {
            this.stampVOs = stampVOs;
            // A stamp whose sprite is not in assets gets null, so icons stay aligned with stampVOs.
            this.icons = stampVOs.Select(stamp => assets.Find<Sprite>(stamp.path)).ToList();
            this.onClick = onClick;
        }
    }
}
