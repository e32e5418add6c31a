/*
 * Carries the data for one row of the avatar table: the unit, that row's avatars, the assets used
 * to look up icons, and the click handler that each slot receives.
 */
using Core.VO;
using System;
using System.Collections.Generic;

namespace Scenes.Garden
{
    public class AvatarListInfo
    {
        public GardenUnitVO unitVO;
        public List<GardenAvatarVO> vos;
        public GardenAssets assets;
        public Action<AvatarSelectItem> onClick;

        public AvatarListInfo(GardenUnitVO unitVO, List<GardenAvatarVO> vos, GardenAssets assets, Action<AvatarSelectItem> onClick)
        {
            this.unitVO = unitVO;
            this.vos = vos;
            this.assets = assets;
            this.onClick = onClick;
        }
    }
}
