/*
 * Provides the placement menu shown while a garden item is being positioned, with decide, cancel
 * and remove buttons wired in Start. The base class keeps the item and the initFlg passed to Show.
 * Cancel sends the item back to its previous position, and Hide fires onHide once.
 * GardenObjectMenu adds flipping, and on decide or remove it calls the scene to store or delete
 * the object. After that it plays the item's motion, updates the count and, when initFlg is set,
 * reopens the object selector after a short pause.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Jalriren.Cri;
using Core;
using Core.VO;
using Shared.Modal;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Garden
{
    public class GardenMenu : BaseScript
    {
        #region 変数

        protected GardenItem _gardenItem;

        [SerializeField] protected Button cancelButton;

        [SerializeField] protected Button decideButton;

        [SerializeField] protected Button removeButton;

        protected GardenScene scene;

        /// <summary>
        /// Set by Show. When true, remove only plays the removal motion with no scene call, and a
        /// successful decide reopens the selector.
        /// </summary>
        protected bool initFlg;
        #endregion

        #region MonoBehaviourコールバック
        protected override void Start()
        {
            decideButton.SetListener(OnDecide);
            cancelButton.SetListener(OnCancel);
            removeButton.SetListener(OnRemove);
        }
        #endregion

        #region getter, setter

        public Action onHide { get; set; }
        #endregion

        #region 公開メソッド
        public void Init(GardenScene scene)
        {
            this.scene = scene;
        }
        #endregion

        #region 非公開メソッド
        protected virtual void OnDecide()
        {
        }

        protected virtual void OnRemove()
        {
        }

        protected virtual void OnCancel()
        {
            if (_gardenItem == null)
            {
                Debug.LogError("GardenMenu.OnCancel, _gardenItem == null");
                return;
            }

            Debug.Log("GardenMenu.OnCancel:" + _gardenItem.name);
            _gardenItem.GoBackPos();
        }

        public void EnableDecideButton()
        {
            decideButton.interactable = true;
        }

        public void DisableDecideButton()
        {
            decideButton.interactable = false;
        }

        public virtual void Show(GardenItem item, bool initFlg)
        {
            this.initFlg = initFlg;

            if (item == null)
            {
                // A null item only shows an error dialog; the menu is not activated and
                // _gardenItem keeps its old value.
                App.layer.modal.OpenConfirmWindow("エラー", "ロードエラーが発生しました。", w => { w.Close(null); });
                return;
            }

            SetActive(true);
            decideButton.interactable = true;
            _gardenItem = item;
        }

        protected virtual void Hide()
        {
            SetActive(false);
            if (onHide != null)
            {
                onHide();
                // The callback is cleared after one call, so a caller must set onHide again before
                // each showing.
                onHide = null;
            }
        }
        #endregion
    }

    public class GardenObjectMenu : GardenMenu
    {
        #region 変数

        [SerializeField] private Button flipButton;
        #endregion

        #region MonoBehaviourコールバック
        protected override void Start()
        {
            base.Start();
            flipButton.SetListener(() =>
            {
                OnFlip();
            });
        }
        #endregion

        #region 公開メソッド
        public override void Show(GardenItem item, bool initFlg)
        {
            base.Show(item, initFlg);
            if (item == null)
            {
                return;
            }

            // Wall items cannot be flipped, and when initFlg is set they are moved to a fixed
            // local position.
            if (item.actionType == GardenActionType.Wall || item.actionType == GardenActionType.EntireWall)
            {
                flipButton.interactable = false;
                if (initFlg)
                {
                    item.transform.localPosition = new Vector3(0, 0, 5.44f);
                }
            }
            else
            {
                flipButton.interactable = true;
            }
        }
        #endregion

        #region 非公開メソッド
        protected void OnFlip()
        {
            if (_gardenItem == null)
            {
                Debug.LogError("GardenObjectMenu.OnFlip, _gardenItem == null");
                return;
            }

            _gardenItem.Flip();
            // updateLater is set on every flip and cleared in the decide callback once the put
            // succeeds.
            _gardenItem.updateLater = true;
        }

        protected override void OnDecide()
        {
            if (_gardenItem == null)
            {
                Debug.LogError("GardenObjectMenu.OnDecide, _gardenItem == null");
                return;
            }

            var pos = _gardenItem.transform.localPosition;
            // The object's flip flag is sent along with the item's x and z as the floor position.
            var obj = _gardenItem as GardenObject;
            scene.PutObject(new Vector2(pos.x, pos.z), obj.flipFlg, obj, (gardenVO, vo) =>
            {
                _gardenItem.updateLater = false;
                _gardenItem.DecideMotion();
                obj.UpgradeGardenObject(vo);
                _gardenItem = null;

                scene.UpdateCount();

                if (initFlg)
                {
                    scene.StartCoroutine(ShowSelector());
                }
            });

            // The menu hides at once, without waiting for the scene's reply.
            Hide();
        }

        protected override void OnRemove()
        {
            if (_gardenItem == null)
            {
                Debug.LogError("GardenObjectMenu.OnRemove, _gardenItem == null");
                return;
            }

            // With initFlg set, the item is removed locally with no scene call, and the flag is
            // cleared.
            if (initFlg)
            {
                _gardenItem.RemoveMotion();
                _gardenItem = null;
                initFlg = false;
            }
            else
            {
                Debug.Log("OnRemove:" + _gardenItem.name);

                var obj = _gardenItem.vo as GardenObjectVO;
                // Generatable objects need confirmation first. Answering no unlocks all garden
                // items and returns to the edit view instead of removing.
                if (obj.garden_object_type == GardenObjectType.Generatable)
                {
                    var msg = string.Format("{0}をしまうと\n<color=#F13333>生産中のアイテムが全て消滅し\n時間もリセットされます。</color>\n\n" +
                                            "この式庵から{1}をしまいますか？",
                        _gardenItem.vo.name, _gardenItem.vo.name);

                    App.layer.modal.OpenYesNoWindow("確認", msg, w1 =>
                    {
                        w1.Close(null);
                        RemoveObject();
                    }, w =>
                    {
                        w.Close(null);
                        scene.UnlockAllGardenItems();
                        scene.GoEditView();
                    });
                }
                else
                {
                    RemoveObject();
                }
            }
            // Hide runs right after the dialog opens, before the player answers it.
            Hide();
        }

        private void RemoveObject()
        {
            scene.RemoveObject(_gardenItem.vo.id, vo =>
            {
                _gardenItem.RemoveMotion();
                _gardenItem = null;

                scene.UpdateCount();

                if (initFlg)
                {
                    scene.StartCoroutine(ShowSelector());
                }

            });
        }

        /// <summary>
        /// Runs on the scene rather than on this menu, which Hide has deactivated. It shows the
        /// transparent view for 0.6 seconds before opening the object selector.
        /// </summary>
        private IEnumerator ShowSelector()
        {
            scene.transparentView.SetActive(true);

            yield return new WaitForSeconds(0.6f);

            scene.transparentView.SetActive(false);

            scene.editView.ShowGardenObjectSelector();
        }
        #endregion
    }
}
