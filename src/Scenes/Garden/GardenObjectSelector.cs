/*
 * Lets the player place, remove and inspect objects in the current garden. Show flags each object
 * as placed here (disable) or placed in another garden (exist_other) and sorts the list, and
 * category toggles then filter the list by object_sort. Tapping a placed object asks for
 * confirmation and removes it; tapping an unplaced one places it if it is not in another garden,
 * is within the object limit, and has a matching garden code or code 0. The info and level-up
 * paths share gardenVO and assets, which Show saves. Two pager buttons slide the horizontal
 * category strip.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using Core;
using Shared.Modal;
using System.Collections;

namespace Scenes.Garden
{
    /// <summary>
    /// 置物選択
    /// </summary>
    public class GardenObjectSelector : GardenSelector
    {
        [SerializeField] GardenUpgradableInfoDialogView upgradableInfoDialog;
        [SerializeField] GardenStatusUpInfoDialogView statusUpInfoDialog;
        [SerializeField] GardenGeneratableInfoDialogView generatableInfoDialog;
        [SerializeField] ToggleGroup categoryGroup;
        [SerializeField] ScrollRect categoryScrollRect;
        [SerializeField] Button pagerLeft;
        [SerializeField] Button pagerRight;

        GardenVO gardenVO;
        GardenAssets assets;

        protected override void Start()
        {
            // カテゴリの切り替え
            var toggles = this.categoryGroup.GetComponentsInChildren<Toggle>(true);
            foreach (var toggle in toggles) {
                // Existing listeners are cleared first so that each toggle calls OnChangedCategory
                // only once.
                toggle.onValueChanged.RemoveAllListeners();
                toggle.onValueChanged.AddListener(OnChangedCategory);
            }

            categoryScrollRect.onValueChanged.RemoveAllListeners();
            // Pager buttons follow the strip's horizontal position: at 0 or less the left button
            // is off, at 1 or more the right button is off, and in between both are on.
            categoryScrollRect.onValueChanged.AddListener(delegate(Vector2 v)
            {
                if (v.x <= 0f)
                {
                    pagerLeft.interactable = false;
                    pagerRight.interactable = true;
                }
                else if (v.x >= 1f)
                {
                    pagerLeft.interactable = true;
                    pagerRight.interactable = false;
                }
                else
                {
                    pagerLeft.interactable = true;
                    pagerRight.interactable = true;
                }
            });
            // The left button starts disabled, which matches the state the listener sets at
            // position 0.
            pagerLeft.interactable = false;
            pagerLeft.SetListener(delegate()
            {
                StartCoroutine(Slide(-0.0675f));
            });
            pagerRight.SetListener(delegate()
            {
                StartCoroutine(Slide(0.0675f));
            });
        }

        /// <summary>
        /// Moves the strip by v once per frame for 8 frames; with 0.0675 that adds up to 0.54 of
        /// the normalized width per press.
        /// </summary>
        IEnumerator Slide(float v)
        {
            for (int i = 0; i < 8; i++) {
				categoryScrollRect.horizontalNormalizedPosition += v;
                yield return null;
			}
        }

        public override void Show(GardenAssets assets, GardenVO vo)
        {
            this.gardenVO = vo;
            this.assets = assets;

            int current_garden_code = vo.current_garden.garden_code;
            List<int> ids = vo.current_garden.garden_objects.Select(o => o.id).ToList();
            // Ids of objects placed in every garden except the current one; an object found here
            // gets exist_other set below.
            List<int> other_ids = vo.gardens.Where(g => g.id != vo.current_garden.id).SelectMany(g => g.garden_object_ids).ToList();
            // The Select sets both flags on the shared object VOs, and the order is decided by
            // SortGardenObject with the current garden's code. This sequence is lazy, so the flags
            // are written when ToList runs below.
            var objectVOs = vo.garden_objects.Select(u => { u.disable = ids.Contains(u.id); u.exist_other = other_ids.Contains(u.id); return u; }).OrderBy(o => SortGardenObject(o, current_garden_code));

            List<GardenItemVO> items = objectVOs.Cast<GardenItemVO>().ToList();

            ShowScrollView(vo, items, assets);
        }

        public void OnChangedCategory(bool enable)
        {
			// Toggles in a group also fire with false when they are switched off; only the call
			// for the newly active toggle rebuilds the list.
			if (enable) {
				var toggle = this.categoryGroup.ActiveToggles().FirstOrDefault();
				if (toggle != null) {
				    // The toggle's GameObject name is looked up in filterNames on each filter
				    // call. The None category lets every item through; any other category keeps
				    // only items whose object_sort equals it.
				    this.scrollView.filter = (vo) => {
				        GardenFilterType type = GardenItemVO.filterNames[toggle.name];
				        if (type == GardenFilterType.None) {
                            return true;
                        }
                        if (vo.object_sort == type) {
                            return true;
                        }
				        return false;
				    };
				    this.scrollView.Show();
				}
			}
        }

        protected override void OnSelectItem(GardenSelectItem selectItem)
        {
            GardenObjectVO gardenObjectVO = selectItem.vo as GardenObjectVO;
            if(gardenObjectVO == null)
            {
                Debug.LogError("GardenObjectSelector.OnSelectItem, gardenObjectVO == null");
                return;
            }

            // 置いている置物を選択した
            if(selectItem.vo.disable)
            {
                // 片付ける
                Remove(selectItem);
                scene.PlayButtonSE(Jalriren.Cri.CriConsts.SeSystem.Tap);
            }
            // 置いていない置物を選択した
            else
            {
                // 他で置いていたら置けない     
                if(selectItem.vo.exist_other)
                    return;

                // 固有の置物で、その式庵にしか置けないもの
                if (gardenObjectVO.garden_code == 0)
                {
                    Put(selectItem);
                    scene.PlayButtonSE(Jalriren.Cri.CriConsts.SeSystem.Tap);
                }
                else if (gardenVO.current_garden.garden_code == gardenObjectVO.garden_code)
                {
                    Put(selectItem);
                    scene.PlayButtonSE(Jalriren.Cri.CriConsts.SeSystem.Tap);
                }
                else
                {
                    Core.App.layer.modal.ShowNoticeMessage("この式庵には置けません");
                }
            }
        }

        void Remove(GardenSelectItem selectItem)
        {
            GardenObjectVO cur = selectItem.vo as GardenObjectVO;

            string name = selectItem.vo.name;
            string message;
            // Generatable objects get a longer confirmation that warns about losing items in
            // production and having their time reset.
            if(cur.garden_object_type == GardenObjectType.Generatable)
                message = string.Format("{0}をしまうと\n<color=#F13333>生産中のアイテムが全て消滅し\n時間もリセットされます。</color>\n\nこの式庵から{1}をしまいますか？", name, name);
            else
                message = string.Format("この式庵から{0}をしまいますか？", name);

            App.layer.modal.OpenYesNoWindow("確認", message, delegate (YesNoWindow window)
				{
				    window.Close();
					// The loading overlay stays up until the scene's remove callback has finished.
					App.layer.modal.ShowLoading(1.4f);
					int id = selectItem.vo.id;
					scene.RemoveObject(id, delegate (GardenVO gardenVO)
					{
						// The scene object is found by VO id among all GardenObject children,
						// including inactive ones, and is destroyed only if it is found.
						GardenObject obj = scene.gardenObjectsGO.GetComponentsInChildren<GardenObject>(true).FirstOrDefault(o => o.vo.id == id);
						if (obj != null)
						{
							Destroy(obj.gameObject);
						}

                        scene.UpdateCount();
						// Rebuilding the list from the returned VO recomputes the disable and
						// exist_other flags.
						Show(assets, gardenVO);
						App.layer.modal.HideLoading();
					});
				}, delegate (YesNoWindow window) 
				{ 
					window.Close(); 
				});
        }

        /// <summary>
        /// Uses the scene's GardenVO, not the field saved by Show. The limit counts as reached at
        /// equality: with a maximum of 10, the tenth object already blocks the next one.
        /// </summary>
        private bool IsValidObjectNum()
        {
            int curObjNum = scene.gardenVO.current_garden.garden_objects.Count();
            int maxObjNum = scene.gardenVO.current_garden.max_objects_num;
            if (curObjNum >= maxObjNum)
            {
                App.layer.modal.ShowNoticeMessage("すでに" + maxObjNum + "個以上の置物があります。");
                return false;
            }
            return true;
        }

        void Put(GardenSelectItem selectItem)
        {
            if (!IsValidObjectNum())    return;
            
            // The selector is hidden before loading starts, and the prefab coroutine runs on scene
            // rather than on this selector.
            Hide();
			App.layer.modal.ShowLoading(1.4f);

            Debug.Log("OnSelectItem name:" + selectItem.vo.name + " path:" + selectItem.vo.path);
            GardenObjectVO gardenObjectVO = selectItem.vo as GardenObjectVO;
            scene.StartCoroutine(scene.GetGardenObjectPrefab(gardenObjectVO, delegate(GameObject prefab)
            {
                // 衝突しない置き場を取得する
                Vector3 pos;
                // The localScale of the prefab's Collision child serves as the footprint size when
                // searching for free space, together with the object's action type.
                Transform collision = prefab.transform.Find("Collision");
                Vector3 scale = collision.localScale;
                GardenActionType actionType = prefab.GetComponent<GardenObject>().actionType;
                if (GardenRoom.SearchEmptyArea(scale, actionType, out pos))
                {
                    scene.InstansiateGardenObject(gardenObjectVO, prefab, false, delegate(GardenObject obj)
                    {
                        // The new object shows its collision mesh and opens its placement menu so
                        // the player can position it.
                        obj.collision.GetComponent<MeshRenderer>().enabled = true;
                        obj.moveHandler.ShowPlaceMenu(true);

                        // 置き場所補正
                        GardenRoom.CorrectPos(obj, ref pos);
                        obj.transform.localPosition = pos;

                        App.layer.modal.HideLoading();
                    });
                }
                else
                {
                    // When no free area is found, the loading overlay is hidden and nothing is
                    // created.
                    App.layer.modal.HideLoading();
                    App.layer.modal.ShowNoticeMessage("置く場所がありません。");
                }
            }));
        }

        protected override void OnSubClick(GardenSelectItem selectItem)
        {
            GardenObjectVO gardenObjectVO = selectItem.vo as GardenObjectVO;
            switch (gardenObjectVO.garden_object_type)
            {
                case GardenObjectType.Upgradable:
                    upgradableInfoDialog.Init(scene, gardenVO);
                    upgradableInfoDialog.Show(gardenObjectVO, assets, GardenObjectLevelUp);
                    break;
                case GardenObjectType.StatusUp:
                    statusUpInfoDialog.Init();
                    statusUpInfoDialog.Show(gardenObjectVO, assets);
                    break;
                case GardenObjectType.Generatable:
                    generatableInfoDialog.Init();
                    generatableInfoDialog.Show(gardenObjectVO, assets);
                    break;
            }
            scene.PlayButtonSE(Jalriren.Cri.CriConsts.SeSystem.Dialogue);
        }

        void GardenObjectLevelUp(GardenObjectVO vo)
        {
            scene.LevelUpGardenObject(vo.id, delegate(GardenVO garden)
            {
                // The scene performs the level-up, and the returned VO refreshes the list and its
                // flags.
                Show(assets, garden);
            });
        }
    }
}
