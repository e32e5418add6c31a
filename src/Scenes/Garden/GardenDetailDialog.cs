/*
 * Shows the contents of one garden as a scroll list: units first, then objects ordered by object
 * type descending, then the floor, wall and background. Show reads the ids from the current
 * garden's live lists when the requested id is the current garden, and otherwise from the stored
 * room's id lists. It keeps the last VO, assets and garden id so that later callbacks can rebuild
 * the list. Tapping a character opens the avatar selector; the sub button opens either the avatar
 * selector or the info dialog that matches the object type. A level-up re-runs Show with the
 * returned data, and an avatar change refreshes the visible rows and sets up any newly created
 * unit.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using Core.VO;
using System.Linq;

namespace Scenes.Garden
{
    /// <summary>管理式庵詳細ダイアログ</summary>
    public class GardenDetailDialog : GardenSelector
    {
        [SerializeField] AvatarSelector avatarSelector;
        [SerializeField] GardenUpgradableInfoDialogView upgradableInfoDialog;
        [SerializeField] GardenStatusUpInfoDialogView statusUpInfoDialog;
        [SerializeField] GardenGeneratableInfoDialogView generatableInfoDialog;

        /// <summary>
        /// Set on every Show call and read by the sub-click, level-up and avatar callbacks, so Show
        /// must run before any of them.
        /// </summary>
        GardenVO _gardenVO;
        GardenAssets _gardenAssets;
        int _garden_id;

        public void Show(GardenAssets assets, GardenVO vo, int garden_id)
        {
            this._gardenVO = vo;
            this._gardenAssets = assets;
            this._garden_id = garden_id;

            CurrentGardenVO current_garden = vo.current_garden;
            if(current_garden.id == garden_id)
            {
                // The current garden holds full item records, so only their ids are taken here and
                // then matched against the master lists in the VO.
                var objIds = current_garden.garden_objects.Select(o => o.id).ToList();
                var unitIds = current_garden.units.Select(u => u.id).ToList();
                // Objects are sorted by garden_object_type descending; Concat below places them
                // after every unit.
                IEnumerable<GardenItemVO> objectVOs = vo.garden_objects.Where(o => objIds.Contains(o.id)).OrderByDescending(o => o.garden_object_type).Cast<GardenItemVO>();
                IEnumerable<GardenItemVO> unitVOs = vo.units.Where(u => unitIds.Contains(u.id)).Cast<GardenItemVO>();
                List<GardenItemVO> items = unitVOs.Concat(objectVOs).ToList();

                // The floor, wall and background are appended after the units and objects, in that
                // order, each found by the id stored on the current garden.
                items.Add(vo.garden_floors.FirstOrDefault(f => f.id == current_garden.garden_floor.id));
                items.Add(vo.garden_walls.FirstOrDefault(w => w.id == current_garden.garden_wall.id));
                items.Add(vo.garden_backgrounds.FirstOrDefault(b => b.id == current_garden.garden_background.id));

                ShowScrollView(vo, items, assets);
            }
            else
            {
                // Any other garden id is looked up in the stored room list, which keeps ids only.
                GardenRoomVO garden = vo.gardens.FirstOrDefault(g => g.id == garden_id);
                if (garden == null)
                {
                    // When no room matches, only the error is logged and the scroll view is left
                    // as it was.
                    Debug.LogError("not found garden, garden_id:" + garden_id);
                    return;
                }
                var objIds = garden.garden_object_ids;
                var unitIds = garden.unit_ids;
                List<GardenItemVO> objectVOs = vo.garden_objects.Where(o => objIds.Contains(o.id)).OrderByDescending(o => o.garden_object_type).Cast<GardenItemVO>().ToList(); 
                IEnumerable<GardenItemVO> unitVOs = vo.units.Where(u => unitIds.Contains(u.id)).Cast<GardenItemVO>();
                List<GardenItemVO> items = unitVOs.Concat(objectVOs).ToList();

                items.Add(vo.garden_floors.FirstOrDefault(f => f.id == garden.garden_floor_id));
                items.Add(vo.garden_walls.FirstOrDefault(w => w.id == garden.garden_wall_id));
                items.Add(vo.garden_backgrounds.FirstOrDefault(b => b.id == garden.garden_background_id));
                ShowScrollView(vo, items, assets);
            }
        }

        public override void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Only character rows react here; tapping an object row does nothing in this dialog, but
        /// the tap sound still plays for every row type.
        /// </summary>
        protected override void OnSelectItem(GardenSelectItem selectItem)
        {
            if (selectItem.vo.item_type == GardenItemType.Char)
            {
                GardenUnitVO gardenUnitVO = selectItem.vo as GardenUnitVO;
                avatarSelector.Show(gardenUnitVO, _gardenAssets, OnAvatarChanged);
            }
            else if (selectItem.vo.item_type == GardenItemType.Object)
            {
                //このメニューでは何もしない
            }

            scene.PlayButtonSE(Jalriren.Cri.CriConsts.SeSystem.Tap);
        }

        /// <summary>
        /// Characters open the avatar selector, as a normal tap does; other rows are cast to
        /// GardenObjectVO, so floors, walls and backgrounds give null and open nothing, while the
        /// dialog sound still plays.
        /// </summary>
        protected override void OnSubClick(GardenSelectItem selectItem)
        {
            if (selectItem.vo.item_type == GardenItemType.Char)
            {
                GardenUnitVO gardenUnitVO = selectItem.vo as GardenUnitVO;
                avatarSelector.Show(gardenUnitVO, _gardenAssets, OnAvatarChanged);
            }
            else
            {
                GardenObjectVO gardenObjectVO = selectItem.vo as GardenObjectVO;
                if(gardenObjectVO != null)
                {
                    switch (gardenObjectVO.garden_object_type)
                    {
                        case GardenObjectType.Upgradable:
                            // Only the upgradable dialog receives the scene, the stored VO and a
                            // level-up callback; the other two dialogs are only initialized and
                            // shown.
                            upgradableInfoDialog.Init(scene, _gardenVO);
                            upgradableInfoDialog.Show(gardenObjectVO, _gardenAssets, GardenObjectLevelUp);
                            break;
                        case GardenObjectType.StatusUp:
                            statusUpInfoDialog.Init();
                            statusUpInfoDialog.Show(gardenObjectVO, _gardenAssets);
                            break;
                        case GardenObjectType.Generatable:
                            generatableInfoDialog.Init();
                            generatableInfoDialog.Show(gardenObjectVO, _gardenAssets);
                            break;
                    }
                }
            }
            scene.PlayButtonSE(Jalriren.Cri.CriConsts.SeSystem.Dialogue);
        }

        /// <summary>
        /// The scene performs the level-up and passes back a new GardenVO, which rebuilds this
        /// dialog for the same garden id that was saved earlier.
        /// </summary>
        void GardenObjectLevelUp(GardenObjectVO vo)
        {
            scene.LevelUpGardenObject(vo.id, delegate(GardenVO garden)
            {
                Show(_gardenAssets, garden, _garden_id);
            });
        }

        void OnAvatarChanged(GardenUnitVO vo)
        {
            // The visible rows are refreshed before the scene's avatar-change coroutine starts.
            scrollView.UpdateVisibleContents();
            StartCoroutine(scene.ChangeUnitAvatar(vo, delegate (bool instanciated, GardenUnit unit)
            {
                // Unit setup runs only when the scene reports that a new unit object was created
                // for the changed avatar.
                if (instanciated)
                {
                    InitUnit(unit);
                }
            }));
        }

        void InitUnit(GardenUnit unit)
        {
            // The walker is created with the garden camera and then stopped at once, so the new
            // unit stands still.
            GardenWalker walker = unit.InitWalker(scene.GetGardenCamera());
            walker.Stop();
        }
    }
}
