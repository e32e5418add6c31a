/*
 * Character picker for the current garden. Show marks units already placed there as disable and
 * lists them first. Tapping a placed unit asks for confirmation and removes it. Tapping any other
 * unit checks the unit limit, then builds the unit at an empty spot. The sub-button opens the
 * avatar selector. The assets from Show are kept so the list can be redrawn after removal and the
 * avatar selector can load icons.
 */
using Core;
using Core.VO;
using Jalriren.Cri;
using System.Linq;
using UnityEngine;
using Shared.Modal;
using System.Runtime.CompilerServices;

namespace Scenes.Garden
{
    public class GardenUnitSelector : GardenSelector
    {
        [SerializeField]
        AvatarSelector avatarSelector;
        GardenAssets assets;

        public override void Show(GardenAssets assets, GardenVO vo)
        {
            this.assets = assets;

            // disable is written onto the unit objects themselves. OrderByDescending on a bool
            // puts true, the placed units, first, and the stable sort keeps the original order
            // within each group.
            var unit_ids = vo.current_garden.units.Select(u => u.id).ToList();
            var sortedItems = vo.units.Select(u =>
            {
                u.disable = unit_ids.Contains(u.id);
                return u;
            }).OrderByDescending(u => u.disable).ToList<GardenItemVO>();

            ShowScrollView(vo, sortedItems, assets);
        }

        protected override void OnSelectItem(GardenSelectItem selectItem)
        {
            // Here disable means the unit is already in the current garden, so a tap on it offers
            // removal instead of placement.
            if (selectItem.vo.disable)
            {
                Remove(selectItem);
            }
            else
            {
                Put(selectItem);
            }

            scene.PlayButtonSE (CriConsts.SeSystem.Tap);
        }

        void Remove(GardenSelectItem selectItem)
        {
            // On Yes the window closes and loading shows while the scene removes the unit. The
            // callback destroys the matching GardenUnit, searching inactive objects too, updates
            // the count and redraws this list from the returned GardenVO. On No the window only
            // closes.
            App.layer.modal.OpenYesNoWindow(
                "確認",
                string.Format("この式庵にいる{0}を戻しますか？", selectItem.vo.name),
                (w) =>
                {
                    w.Close();
                    App.layer.modal.ShowLoading();
                    var charId = selectItem.vo.id;
                    scene.RemoveUnit(charId, (gardenVO) =>
                    {
                        // 式姫を削除
                        var unitInScene = scene.gardenObjectsGO.GetComponentsInChildren<GardenUnit>(true)
                            .FirstOrDefault(o => o.vo.id == charId);
                        if (unitInScene != null)
                        {
                            Object.Destroy(unitInScene.gameObject);
                        }

                        scene.UpdateCount();
                        Show(this.assets, gardenVO);
                        App.layer.modal.HideLoading();
                    });
                },
                (w) =>
                {
                    w.Close();
                }
            );
        }

        void Put(GardenSelectItem selectItem)
        {
            // The limit is checked before Hide, so when the garden is full the panel stays open
            // with the notice.
            if (!IsValidUnitNum())
            {
                return;
            }

            this.Hide();

            var size = Vector3.one;
            Vector3 pos;
            // Looks for room for a 1×1×1 unit; if found, the unit is built by a coroutine on the
            // scene and then moved there, given its place menu and initialised. If no spot is
            // found, only a notice appears, after the panel has already been hidden.
            if (GardenRoom.SearchEmptyArea(size, GardenActionType.Unit, out pos))
            {
                App.layer.modal.ShowLoading();
                Debug.Log("OnSelectItem name:" + selectItem.vo.name + " path:" + selectItem.vo.path);
                scene.StartCoroutine(scene.BuildGardenUnit(selectItem.vo as GardenUnitVO,
                    u =>
                    {
                        u.transform.localPosition = pos;
                        u.moveHandler.ShowPlaceMenu(true);
                        InitUnit(u);
                        App.layer.modal.HideLoading();
                    }));
            }
            else
            {
                App.layer.modal.ShowNoticeMessage("置く場所がありません。");
            }
        }

        /// <summary>
        /// キャラ設置上限
        /// </summary>
        /// <returns></returns>
        private bool IsValidUnitNum()
        {
            // Example: 5 units placed with max_units_num 5 shows the notice and returns false, so
            // nothing is built.
            int num = scene.gardenVO.current_garden.units.Count();
            int max_units_num = scene.gardenVO.current_garden.max_units_num;
            if (num >= max_units_num)
            {
                App.layer.modal.ShowNoticeMessage("すでに" + max_units_num + "体以上の式姫がいます。");
                return false;
            }
            return true;
        }

        /// <summary>
        /// アバター変更
        /// </summary>
        /// <param name="selectItem"></param>
        protected override void OnSubClick(GardenSelectItem selectItem)
        {
            var unitVO = selectItem.vo as GardenUnitVO;
            this.avatarSelector.Show(unitVO, this.assets, OnAvatarChanged);

            scene.PlayButtonSE(CriConsts.SeSystem.Dialogue);
        }

        /// <summary>
        /// Redraws the visible cells so the new avatar icon shows. ChangeUnitAvatar reports whether
        /// it created a new GardenUnit, and only such a new unit needs InitUnit.
        /// </summary>
        void OnAvatarChanged(GardenUnitVO vo)
        {
            this.scrollView.UpdateVisibleContents();

            StartCoroutine(scene.ChangeUnitAvatar(vo, (bool instanciated, GardenUnit unit) =>
            {
                if (instanciated)
                {
                    InitUnit(unit);
                }
            }));
        }

        /// <summary>
        /// Shared set-up for freshly built units: it hides the collision mesh and creates the
        /// walker with the garden camera, left stopped.
        /// </summary>
        void InitUnit(GardenUnit unit)
        {
            var renderer = unit.collision.GetComponent<MeshRenderer>();
            renderer.enabled = false;

            var walker = unit.InitWalker(scene.GetGardenCamera());
            walker.Stop();
        }
    }
}
