/*
 * Shows one detail popup for a reward, unit or weapon near a screen position, and hides it again.
 * A reward of weapon or unit type is first expanded by an asynchronous master-data lookup and then
 * passed to the weapon or unit overload. Those overloads load the icon sprite before filling and
 * placing the window, while other reward types fill the reward window at once. The _hidden flag,
 * shared by Show and Hide, makes a lookup that finishes after Hide drop its result. ShowWindow
 * picks a pivot and a clamped local position from the touch's world y, and Hide plays the window's
 * hide animation, whose completion resets and deactivates the window.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core.VO;
using Scenes;
using IEnumerator = System.Collections.IEnumerator;

namespace Core
{
    /// <summary>
    /// 詳細ウィンドウを表示するためのクラス
    /// 使用するには DescriptionTrigger.cs を参照
    /// </summary>
    public class DescriptionController : BaseScript
    {
        /// <summary>
        /// Cached singleton reference, filled lazily by Instance.
        /// </summary>
        private static DescriptionController _instance;
        public static DescriptionController Instance
        {
            get
            {
                // The search runs only while the cache compares equal to null, which in Unity is
                // also true for a destroyed object; if no controller exists, every access searches
                // again, logs an error and returns null.
                if (_instance == null)
                {
                    _instance = (DescriptionController)FindObjectOfType(typeof(DescriptionController));
                    if (_instance == null)
                    {
                        Debug.LogError("DescriptionController をアタッチしているGameObjectがありません");
                    }
                }

                return _instance;
            }
        }

        [SerializeField] private Canvas _canvas;
        [SerializeField] private Button _modal;
        [SerializeField] private RewardDescriptionWindow _rewardDescriptionWindow;
        [SerializeField] private UnitDescriptionWindow _unitDescriptionWindow;
        [SerializeField] private WeaponDescriptionWindow _weaponDescriptionWindow;
        /// <summary>
        /// Its local position is read once in Start and is where a window is put back after its
        /// hide animation.
        /// </summary>
        [SerializeField] private RectTransform _defaultPositionTrans;
        /// <summary>
        /// Vertical offset, in this object's local units, between the touch point and the window;
        /// see CalcLocalPosition.
        /// </summary>
        [SerializeField] private int _distanceFromCursor;

        /// <summary>
        /// Set false by Show(RewardVO) and true by Hide; the lookup callbacks check it so that
        /// results arriving after Hide are dropped.
        /// </summary>
        private bool _hidden = true;

        /// <summary>
        /// Window last placed by ShowWindow; Hide clears it, so a second Hide does not animate the
        /// window again.
        /// </summary>
        private DescriptionWindow _focusedWindow = null;
        private Vector2 _defaultPosition;

        /// <summary>
        /// Captures the resting position, wires the modal button to Hide, and starts with the modal
        /// and all three windows inactive.
        /// </summary>
        protected override void Start()
        {
            _defaultPosition = _defaultPositionTrans.localPosition;

            _modal.SetActive(false);
            _modal.SetListener(OnModalClick);

            _rewardDescriptionWindow.SetActive(false);
            _unitDescriptionWindow.SetActive(false);
            _weaponDescriptionWindow.SetActive(false);
        }

        /// <summary>
        /// The modal is turned on at once, before any data is ready, so clicking it can call Hide
        /// while a lookup is still pending.
        /// </summary>
        public void Show(RewardVO vo, Vector2 screenPos, SceneAssets sceneAssets)
        {
            _hidden = false;
            _modal.SetActive(true);

            if (vo.content_type == RewardType.Weapon)
            {
                // The weapon is fetched by its code, and the result goes through the WeaponVO
                // overload unless Hide ran in the meantime.
                App.proxy.masterProxy.WeaponDetail(vo.code, 0).
                    Done(weaponVO =>
                    {
                        if (_hidden)
                        {
                            return;
                        }
                        Show(weaponVO, screenPos, sceneAssets);
                    });
            }
            else if (vo.content_type == RewardType.Unit)
            {
                // The unit lookup also passes the reward's rarity_type along with its code.
                App.proxy.masterProxy.UnitDetail(vo.code, vo.rarity_type, 0).
                Done(unitVO =>
                {
                    if (_hidden)
                    {
                        return;
                    }
                    Show(unitVO, screenPos, sceneAssets);
                });
            }
            else
            {
                // Other reward types need no fetch and no sprite load, so the reward window is
                // filled and placed synchronously.
                _rewardDescriptionWindow.SetActive(true);
                _rewardDescriptionWindow.SetData(vo);

                ShowWindow(_rewardDescriptionWindow, screenPos);
            }
        }

        /// <summary>
        /// The window is activated before LoadAssets because that method starts a coroutine on the
        /// window, and Unity cannot start one on an inactive object; filling and placement wait for
        /// the load callback.
        /// </summary>
        public void Show(WeaponVO vo, Vector2 screenPos, SceneAssets sceneAssets)
        {
            _weaponDescriptionWindow.SetActive(true);

            _weaponDescriptionWindow.LoadAssets(vo, sceneAssets, () =>
            {
                _weaponDescriptionWindow.SetData(vo, sceneAssets);

                ShowWindow(_weaponDescriptionWindow, screenPos);
            });
        }

        public void Show(UnitVO vo, Vector2 screenPos, SceneAssets sceneAssets)
        {
            _unitDescriptionWindow.SetActive(true);

            _unitDescriptionWindow.LoadAssets(vo, sceneAssets, () =>
            {
                _unitDescriptionWindow.SetData(vo, sceneAssets);

                ShowWindow(_unitDescriptionWindow, screenPos);
            });
        }

        /// <summary>
        /// Records the focused window and moves this object to the last sibling so that it draws
        /// above its siblings. It then converts the screen point through the canvas camera.
        /// </summary>
        private void ShowWindow(DescriptionWindow window, Vector2 screenPos)
        {
            _focusedWindow = window;

            rectTransform.SetAsLastSibling();

            var worldPos = _canvas.worldCamera.ScreenToWorldPoint(screenPos);
            // The pivot is set before the position so that the position applies to the chosen
            // edge: a top pivot hangs the window below the point, and a bottom pivot stands it
            // above.
            window.rectTransform.pivot = CalcWindowPivot(worldPos);
            window.transform.localPosition = CalcLocalPosition(worldPos, window.rectTransform.sizeDelta);

            window.Show();
        }

        /// <summary>
        /// Repeated releases are harmless; a release while a fetch is still pending sets _hidden,
        /// so the fetched window is never shown.
        /// </summary>
        public void Hide()
        {
            if (_focusedWindow != null)
            {
                // The window is reset only after its hide animation ends, through
                // OnHideAnimationFinish; the reference is dropped immediately.
                _focusedWindow.Hide(OnHideAnimationFinish);
                _focusedWindow = null;
            }

            _modal.SetActive(false);

            _hidden = true;
        }

        /// <summary>
        /// Returns the window to the resting position and deactivates it, ready for the next Show.
        /// </summary>
        private void OnHideAnimationFinish(DescriptionWindow window)
        {
            window.transform.localPosition = _defaultPosition;
            window.SetActive(false);
        }

        private void OnModalClick()
        {
            Hide();
        }

        /// <summary>
        /// For example, a touch with world y 3 gives pivot (0.5, 1): the window's top edge sits at
        /// the point, so the window opens downward.
        /// </summary>
        private Vector2 CalcWindowPivot(Vector2 touchedPos)
        {
            if (IsUpperHalf(touchedPos))
            {
                // 上が支点のアンカー
                return new Vector2(0.5f, 1.0f);
            }
            else
            {
                // 下が支点のアンカー
                return new Vector2(0.5f, 0.0f);
            }
        }

        /// <summary>
        /// Tests the world-space y against 0, not a screen coordinate.
        /// </summary>
        private bool IsUpperHalf(Vector2 postion)
        {
            return postion.y > 0;
        }

        /// <summary>
        /// Converts the point to this object's local space, then shifts it. In the upper half the
        /// shift is -2 × _distanceFromCursor; otherwise it is +_distanceFromCursor. For example,
        /// with a distance of 20, a local y of 100 becomes 60 and a local y of -100 becomes -80.
        /// </summary>
        private Vector2 CalcLocalPosition(Vector2 worldPos, Vector2 targetSize)
        {
            var localPos = transform.InverseTransformPoint(worldPos);

            // カーソルの下に押したように見えるのを防ぐ
            int sign = IsUpperHalf(worldPos) ? -2 : 1;
            localPos.y += sign * _distanceFromCursor;
            return ClampPosition(localPos, targetSize);
        }

        /// <summary>
        /// Limits the point to the canvas size minus the window size, halved on each side. For
        /// example, a canvas 1080 wide and a window 400 wide confine x to the range -340 to 340.
        /// </summary>
        private Vector2 ClampPosition(Vector2 position, Vector2 targetSize)
        {
            var rootSize = _canvas.GetComponent<RectTransform>().sizeDelta;
            var x = Mathf.Clamp(position.x, (-rootSize.x + targetSize.x) / 2, (rootSize.x - targetSize.x) / 2);
            var y = Mathf.Clamp(position.y, (-rootSize.y + targetSize.y) / 2, (rootSize.y - targetSize.y) / 2);

            return new Vector2(x, y);
        }
    }
}
