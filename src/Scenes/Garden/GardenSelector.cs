/*
 * Base class for the garden selection panels. Init must store the scene before Show or Hide, since
 * both rely on it. Subclasses override Show to build their item list and pass it to
 * ShowScrollView. That method wires the virtual OnSelectItem and OnSubClick into every cell, so
 * the subclass overrides receive the taps. Hide closes the panel and brings back the scene's edit
 * board. SortGardenObject gives subclasses a rank key for ordering objects.
 */
using Core;
using Core.VO;
using System.Collections.Generic;
using UnityEngine;

namespace Scenes.Garden
{
    public class GardenSelector : BaseScript
    {
        [SerializeField]
        protected IconListParentView scrollView;

        protected GardenScene scene;

        public void Init(GardenScene scene)
        {
            this.scene = scene;
        }

        public virtual void Show(GardenAssets assets, GardenVO vo)
        {
        }

        protected virtual void ShowScrollView(GardenVO gardenVO, List<GardenItemVO> items, GardenAssets assets)
        {
            // Lays the items out four per row and scrolls back to the top each time the panel is
            // shown.
            scrollView.Init(gardenVO, items, 4, assets, OnSelectItem, OnSubClick);
            scrollView.Show(scrollTop: true);
            this.gameObject.SetActive(true);
        }

        protected virtual void OnSelectItem(GardenSelectItem selectItem)
        {
        }

        protected virtual void OnSubClick(GardenSelectItem selectItem)
        {
        }

        public virtual void Hide()
        {
            this.gameObject.SetActive(false);
            scene.editView.ShowEditBoard();
        }

        /// <summary>
        /// Returns a rank from 1 to 12 built from three things: whether the object is in the
        /// current garden, then disable (checked before exist_other), then its type group. In the
        /// current garden, disabled objects rank 1 to 3, exist_other ranks 9 and the rest rank 5 to
        /// 7. Elsewhere the ranks are 4, 10, then 11, 8 or 12. Example: a non-disabled StatusUp
        /// object in garden 2 with current garden 2 returns 5.
        /// </summary>
        protected static int SortGardenObject(GardenObjectVO vo, int current_garden_code)
        {
            if (current_garden_code == vo.garden_code)
            {
                if (vo.disable)
                {
                    switch (vo.garden_object_type)
                    {
                        case GardenObjectType.Upgradable:
                        case GardenObjectType.StatusUp:
                        case GardenObjectType.Generatable:
                            return 1;
                        case GardenObjectType.None:
                        case GardenObjectType.Normal:
                            return 2;
                        default:
                            return 3;
                    }
                }
                if (vo.exist_other)
                {
                    return 9;
                }
                switch (vo.garden_object_type)
                {
                    case GardenObjectType.Upgradable:
                    case GardenObjectType.StatusUp:
                    case GardenObjectType.Generatable:
                        return 5;
                    case GardenObjectType.None:
                    case GardenObjectType.Normal:
                        return 6;
                    default:
                        return 7;
                }
            }
            if (vo.disable)
            {
                return 4;
            }
            if (vo.exist_other)
            {
                return 10;
            }
            switch (vo.garden_object_type)
            {
                case GardenObjectType.Upgradable:
                case GardenObjectType.StatusUp:
                case GardenObjectType.Generatable:
                    return 11;
                case GardenObjectType.None:
                case GardenObjectType.Normal:
                    return 8;
                default:
                    return 12;
            }
        }
    }
}
