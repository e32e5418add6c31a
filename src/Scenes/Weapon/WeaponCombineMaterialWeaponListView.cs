/*
 * Lets the player pick material weapons to feed into the weapon being combined, from a grid of
 * owned weapons. Init wires the filter, sort and order dialogs to one condition object kept on
 * App.core, and hooks the list's cell and filter/order callbacks back into this view. Selections
 * live in materialWeaponVOs in pick order, a list that the exp and body views read directly. After
 * each change, putExpView.PutMaterialWeapons recomputes the preview and UpdateList redraws the
 * grid and drops any selection that is no longer shown. BackUp and Rollback save and restore the
 * selection by weapon id.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using Shared;
using Core;
using Core.VO;


namespace Scenes.Weapon
{
    /// <summary>
    /// Expects a WeaponListParentView on the same GameObject, which the listParentView property
    /// fetches each time it is read.
    /// </summary>
    public class WeaponCombineMaterialWeaponListView : BaseScript
    {
        [SerializeField]
        private WeaponCombineSelectMaterialView selectView;

        [SerializeField]
        private WeaponCombinePutWeaponExpView putExpView;

        [SerializeField]
        private Button filterButton;

        [SerializeField]
        private Button sortButton;

        [SerializeField]
        private Image sortButtonLabel;

        [SerializeField]
        private WeaponListOrderView listOrderView;

        [SerializeField]
        private WeaponListFilterDialogView listFilterDialogView;

        [SerializeField]
        private WeaponListSortDialogView listSortDialogView;

        [SerializeField]
        private Button selectAllButton;

        [SerializeField]
        private Button selectReleaseButton;

        /// <summary>
        /// Number of columns handed to the list grid.
        /// </summary>
        private const int ColNum = 6;

        private WeaponCombineScene scene;

        private WeaponListParentView listParentView
        {
            get
            {
                return GetComponent<WeaponListParentView>();
            }
        }

        /// <summary>
        /// The weapon receiving the materials; it is left out of the list and drives the same-code
        /// and max-level rules.
        /// </summary>
        private WeaponVO weaponVO;

        /// <summary>
        /// Selected materials in the order they were picked; a weapon's index plus one is the
        /// number shown on its cell.
        /// </summary>
        [HideInInspector]
        public List<WeaponVO> materialWeaponVOs;

        /// <summary>
        /// Ids saved by BackUp; it stays null until BackUp has run once.
        /// </summary>
        private List<int> backupMaterialWeapnoId;

        /// <summary>
        /// Builds a new id list on every read and skips null entries, so the ids keep the selection
        /// order.
        /// </summary>
        private List<int> MaterialWeaponIds
        {
            get
            {
                var list = new List<int>();
                foreach (WeaponVO vo in materialWeaponVOs)
                {
                    if (vo != null)
                    {
                        list.Add(vo.id);
                    }
                }
                return list;
            }
        }

        /// <summary>
        /// Must run before the other members, since it creates materialWeaponVOs and sets the scene
        /// and weapon they use.
        /// </summary>
        public void Init(
            WeaponVO weaponVO,
            List<WeaponVO> weaponVOs,
            SceneAssets assets,
            WeaponCombineScene scene)
        {
            this.weaponVO = weaponVO;
            this.scene = scene;

            // The condition object is created only when App.core has none, so filter and sort
            // choices made earlier are reused on later calls. The default sorts by level, with
            // locked set to false.
            if (App.core.weaponCombineMaterialListConditionInfo == null)
            {
                var info = new WeaponListConditionInfo();
                info.sortType = SortType.Level;
            	info.locked = false;
                App.core.weaponCombineMaterialListConditionInfo = info;
            }

            this.listFilterDialogView.Init(OnSelectWeaponFilter, App.core.weaponCombineMaterialListConditionInfo);
            // The lock toggle is turned off in the filter dialog.
            this.listFilterDialogView.UnactivateLockButton();
            this.filterButton.SetListener(listFilterDialogView.Show);
            this.listSortDialogView.Init(OnSelectWeaponSort, App.core.weaponCombineMaterialListConditionInfo);
            this.sortButton.SetListener(listSortDialogView.Show);
            this.UpdateSortButtonLabel();
            this.listOrderView.Init(OnSelectWeaponOrder, App.core.weaponCombineMaterialListConditionInfo);

            materialWeaponVOs = new List<WeaponVO>();

            listParentView.Init(weaponVOs, ColNum, assets);
            listParentView.onInit = this.OnInitListCell;
            listParentView.onClick = this.OnClickListCell;
            listParentView.onLongTap = this.OnLongTapListCell;

            listParentView.onfiltered = this.OnFiltered;
            listParentView.onOrdered = this.OnOrdered;

            this.selectAllButton.SetListener(this.OnClickSelectAllButton);
            this.selectReleaseButton.SetListener(this.OnClickSelectReleaseButton);
        }

        public void UpdateWeapon(WeaponVO weapon)
        {
            this.weaponVO = weapon;
        }

        public void UpdateWeaponVOs(List<WeaponVO> vos)
        {
            listParentView.weaponVOs = vos;
        }

        public void UpdateList(bool scrolltop)
        {
            // The target weapon and locked weapons are dropped and the result is written back, so
            // the stored list itself shrinks; UpdateWeaponVOs is the only way to replace it.
            var weaponVOs = listParentView.weaponVOs.Where(w => w.id != weaponVO.id && !w.locked).ToList();
            listParentView.weaponVOs = weaponVOs;

            listParentView.Show(App.core.weaponCombineMaterialListConditionInfo, scrolltop, 0, false);

            // Selections hidden by the current filter are removed. The index steps back after each
            // RemoveAt so the element that shifts into that slot is still checked.
            for (int i = 0; i < materialWeaponVOs.Count; i++)
            {
                if (!listParentView.IsDisplay(materialWeaponVOs[i]))
                {
                    materialWeaponVOs.RemoveAt(i);
                    i--;
                }
            }
        }

        public void Remove()
        {
            materialWeaponVOs.Clear();
        }

        /// <summary>
        /// Clears the saved ids but keeps the list object, so BackUp must have been called first.
        /// </summary>
        public void BackUpRemove()
        {
            backupMaterialWeapnoId.Clear();
        }

        public void BackUp()
        {
            backupMaterialWeapnoId = MaterialWeaponIds.ToList();
        }

        /// <summary>
        /// Rebuilds the selection from the saved ids by looking each one up in the current list,
        /// then refreshes the exp preview and the grid without scrolling.
        /// </summary>
        public void Rollback()
        {
            Remove();
            foreach (var weaponId in backupMaterialWeapnoId)
            {
                materialWeaponVOs.Add(listParentView.weaponVOs.FirstOrDefault(vo => vo.id == weaponId));
            }
            putExpView.PutMaterialWeapons();
            UpdateList(false);
        }

        /// <summary>
        /// Called for each cell as it is built, and sets its look from the current selection and
        /// the target weapon.
        /// </summary>
        private void OnInitListCell(WeaponCellView cellView)
        {
            if(MaterialWeaponIds.Contains(cellView.weaponVO.id))
            {
                cellView.Focus();
                cellView.ShowSelectedNumber(MaterialWeaponIds.IndexOf(cellView.weaponVO.id) + 1);
            }
            else
            {
                cellView.UnFocus();
                cellView.HideSelectedNumber();
            }

            if(cellView.weaponVO.locked)
            {
                cellView.ShowLocked(false);
            }
            else
            {
                cellView.HideLocked();
            }

            // A cell with the same code as the target shows the can-evolve mark unless the target
            // is already fully evolved.
            if(cellView.weaponVO.code == weaponVO.code)
            {
                if (weaponVO.IsMaxEvolve)
                {
                    cellView.HideCanEvolve();
                }
                else
                {
                    cellView.ShowCanEvolve();
                }
            }
            else
            {
                cellView.HideCanEvolve();
            }

            if (cellView.weaponVO.in_deck) 
            {
                cellView.ShowEquiped();
            } 
            else 
            {
                cellView.HideEquiped();
            }

            // At max level only same-code weapons can still be used, so cells with any other code
            // are deactivated.
            if(weaponVO.IsMaxLevel)
            {
                if(cellView.weaponVO.code != weaponVO.code)
                {
                    cellView.Activate(false, string.Empty);
                }
            }
        }

        /// <summary>
        /// Tapping a selected cell removes it; tapping any other cell tries to add it. Every
        /// rejected tap plays the unselect sound, shows a notice and changes nothing.
        /// </summary>
        private void OnClickListCell(WeaponCellView cellView)
        {
            if(MaterialWeaponIds.Contains(cellView.weaponVO.id))
            {
                scene.cri.Play(Constant.SoundAssets.SE.PartsUnselect);

                //Remove
                cellView.HideSelectedNumber();
                cellView.UnFocus();

                // Removing by index shifts later picks down one, so their shown numbers change on
                // the UpdateList redraw.
                int idx = MaterialWeaponIds.IndexOf(cellView.weaponVO.id);
                materialWeaponVOs.RemoveAt(idx);

                putExpView.PutMaterialWeapons();
                UpdateList(false);
                return;
            }

            //Select Material Weapon
            if(this.selectView.MaxMaterialNum <= this.materialWeaponVOs.Count)
            {
                scene.cri.Play(Constant.SoundAssets.SE.PartsUnselect);
                App.layer.modal.ShowNoticeMessage("これ以上選択できません。");
                return;
            }
            if(cellView.weaponVO.locked)
            {
                scene.cri.Play(Constant.SoundAssets.SE.PartsUnselect);
                App.layer.modal.ShowNoticeMessage("ロックされています。");
                return;
            }

            if(weaponVO.IsMaxLevel)
            {
                if(cellView.weaponVO.code != weaponVO.code)
                {
                    scene.cri.Play(Constant.SoundAssets.SE.PartsUnselect);
                    App.layer.modal.ShowNoticeMessage("レベルが最大のため同種の武器しか選択することができません。");
                    return;
                }    

                // This uses the candidate's own evolve counts plus the number already picked.
                // Example: max_evolve_num 4, evolved_num 2 and 2 picked gives 4 <= 4, so the tap
                // is refused.
                if(cellView.weaponVO.max_evolve_num <= (cellView.weaponVO.evolved_num + this.materialWeaponVOs.Count))
                {
                    scene.cri.Play(Constant.SoundAssets.SE.PartsUnselect);
                    App.layer.modal.ShowNoticeMessage("これ以上限界突破することはできません。");
                    return;
                }
            }

            scene.cri.Play(Constant.SoundAssets.SE.PartsSelect);
            this.materialWeaponVOs.Add(cellView.weaponVO);

            putExpView.PutMaterialWeapons();
            UpdateList(false);
        }

        /// <summary>
        /// Long tap is hooked up but does nothing.
        /// </summary>
        private void OnLongTapListCell(WeaponCellView cellView)
        {

        }

        private void UpdateSortButtonLabel()
        {
            // The label sprite follows the current sort type and is resized to the sprite's native
            // size.
            sortButtonLabel.sprite = listSortDialogView.sortButtonLabels.GetLabelAsset(App.core.weaponCombineMaterialListConditionInfo.sortType);
            sortButtonLabel.SetNativeSize();
        }

        /// <summary>
        /// Each dialog callback stores its condition as the shared condition and rebuilds the list,
        /// scrolled to the top.
        /// </summary>
        private void OnSelectWeaponFilter(WeaponListConditionInfo conditionInfo)
        {
            App.core.weaponCombineMaterialListConditionInfo = conditionInfo;
            UpdateList(true);
        }

        private void OnSelectWeaponSort(WeaponListConditionInfo conditionInfo)
        {
            // A null result from the sort dialog is logged, and the condition and label are left
            // unchanged.
            if (conditionInfo != null)
            {
                App.core.weaponCombineMaterialListConditionInfo = conditionInfo;
                UpdateSortButtonLabel();
                UpdateList(true);
            }
            else
            {
                Debug.Log(conditionInfo);
                Debug.Log("ConditionInfo is null");
            }
        }


        private void OnSelectWeaponOrder(WeaponListConditionInfo conditionInfo)
        {
            App.core.weaponCombineMaterialListConditionInfo = conditionInfo;
            UpdateList(true);
        }

        /// <summary>
        /// Runs after the list applies its filter. Selected weapons that the filter removed are
        /// appended again when the full list still has them, so picked weapons stay visible and
        /// selected.
        /// </summary>
        private List<WeaponVO> OnFiltered(List<WeaponVO> filteredWeaponVOs)
        {
            var filteredList = filteredWeaponVOs.ToList();
            foreach (var selectedWeaponId in this.MaterialWeaponIds)
            {
                if (!filteredList.Any(w => w.id == selectedWeaponId))
                {
                    WeaponVO weaponVO = (!(listParentView.weaponVOs.Count > 0) ? null : listParentView.weaponVOs.FirstOrDefault(w => w.id == selectedWeaponId));

                    if (weaponVO != null)
                    {
                        filteredList.Add(weaponVO);
                    }
                }
            }
            return filteredList;
        }

        /// <summary>
        /// Moves every weapon with the target's code to the front and keeps the relative order
        /// inside both groups. Example: with target code 5, the order [A(5), B(7), C(5)] becomes
        /// [A, C, B].
        /// </summary>
        private List<WeaponVO> OnOrdered(List<WeaponVO> orderedWeaponVOs)
        {
            var weaponVOs = orderedWeaponVOs.ToList();
            var tmps = new List<WeaponVO>();
            foreach (var w in weaponVOs)
            {
                if(w.code == weaponVO.code)
                {
                    tmps.Add(w);
                }
            }
            weaponVOs.RemoveAll(w => w.code == weaponVO.code);
            weaponVOs.InsertRange(0, tmps);
            return weaponVOs;
        }

        /// <summary>
        /// 全選択ボタンクリックします.
        /// </summary>
        private void OnClickSelectAllButton()
        {
            // The list is refreshed first so that the cells found next match the current filter
            // and order.
            UpdateList(true);

            // Only weapons that have a cell under this object are considered; weapons without one
            // are skipped by the null check below.
            List<WeaponCellView> cells = GetComponentsInChildren<WeaponCellView>().ToList();

            List<WeaponVO> filteredVOs = this.listParentView.FilteredWeaponVOs(App.core.weaponCombineMaterialListConditionInfo);
            List<WeaponVO> orderedVOs = this.listParentView.OrderedWeaponVOs(filteredVOs, App.core.weaponCombineMaterialListConditionInfo);

            // Walks the list in displayed order and applies the same lock, cap and max-level rules
            // as a single tap, stopping once the cap is reached.
            foreach (var weapon in orderedVOs)
            {
                Debug.Log("weapon name: " + weapon.name);

                WeaponCellView cell = cells.FirstOrDefault(c => c.weaponVO.id == weapon.id);

                if (cell == null)
                {
                    continue;
                }

                // 合成武器最大数追加したらそこで抜ける.
                if (selectView.MaxMaterialNum <= this.materialWeaponVOs.Count)
                {
                    break;
                }

                // 選択済みの武器は何もしない
                if (materialWeaponVOs.Select(vo => vo.id).Contains(cell.weaponVO.id))
                {
                    continue;
                }

                if (cell.weaponVO.locked)
                {
                    continue;
                }

                if (weaponVO.IsMaxLevel)
                {
                    if (cell.weaponVO.code != weaponVO.code)
                    {
                        continue;
                    }

                    if (cell.weaponVO.max_evolve_num <= (cell.weaponVO.evolved_num + this.materialWeaponVOs.Count))
                    {
                        continue;
                    }
                }

                this.materialWeaponVOs.Add(cell.weaponVO);
                cell.Focus();
                cell.ShowSelectedNumber(MaterialWeaponIds.IndexOf(cell.weaponVO.id) + 1);
            }
            UpdateList(false);

            // The exp preview's next button is enabled only if anything ended up selected.
            this.putExpView.PutMaterialWeapons(this.materialWeaponVOs.Count > 0);
        }

        /// <summary>
        /// 選択解除ボタンクリックします.
        /// </summary>
        private void OnClickSelectReleaseButton()
        {
            // Clears every pick, recomputes the preview with no materials (which disables the next
            // button), then redraws the list from the top.
            this.Remove();
            this.putExpView.ResetExp();
            this.UpdateList(true);
        }
    }
}
