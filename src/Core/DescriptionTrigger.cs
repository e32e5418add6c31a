/*
 * Adds long-press handling to a graphic and routes it to the shared DescriptionController. A long
 * tap asks the first assigned delegate for its data and shows that data at the touch point, and
 * the release hides the popup. The delegates are called at tap time, so each press describes
 * whatever they currently return.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Core.VO;
using Shared;
using Scenes;

namespace Core
{
    /// <summary>
    /// Labyrinth 詳細ウィンドウを表示するためのクラス
    ///
    /// 詳細を表示させたいオブジェクトにこのクラスをアタッチする
    /// graphicForHandleEvent に Imageなどのイベントを受信できるコンポーネントを登録
    /// 第一引数に座標を指定するタイプのコールバック関数を設定
    ///
    /// 例
    /// _descriptionTrigger.delegeteReward = () => cell.allRewardVO;
    /// </summary>
    public class DescriptionTrigger : BaseScript
    {
        /// <summary>
        /// Only the first non-null delegate is used, checked in the order reward, unit, weapon.
        /// </summary>
        public delegate RewardVO DelegateReward();
        public delegate UnitVO DelegateUnit();
        public delegate WeaponVO DelegateWeapon();

        public Graphic graphicForHandleEvent;

        public DelegateReward delegeteReward;
        public DelegateUnit delegateUnit;
        public DelegateWeapon delegateWeapon;

        public SceneAssets sceneAssets;

        /// <summary>
        /// Copied to LongTap in Start, so later changes to this field do not reach it.
        /// </summary>
        public float holdOnThreshold = 0.01f;

        /// <summary>
        /// Resolved through the singleton on every use, so no reference is kept here.
        /// </summary>
        private DescriptionController controller
        {
            get
            {
                return DescriptionController.Instance;
            }
        }

        /// <summary>
        /// Adds a LongTap to the graphic and binds its long-tap and release callbacks to this
        /// component; presses are handled only after this has run.
        /// </summary>
        protected override void Start()
        {
            graphicForHandleEvent.gameObject.AddComponent<LongTap>();

            var tap = graphicForHandleEvent.GetComponent<LongTap>();
            tap.interactable = true;
            tap.holdOnThreshold = holdOnThreshold;
            tap.onLongTapScreenPos = OnLongTap;
            tap.onRelease = OnRelease;
        }

        private void OnLongTap(float x, float y)
        {
            var screenPos = new Vector2(x, y);

            // A disabled component ignores long taps, and OnRelease ignores releases the same way.
            if (enabled == false)
            {
                return;
            }

            if (delegeteReward != null)
            {
                var vo = delegeteReward();

                // ChargePoint rewards never get a popup.
                if (vo.content_type == RewardType.ChargePoint)
                {
                    return;
                }

                controller.Show(vo, screenPos, sceneAssets);
            }
            else if (delegateUnit != null)
            {
                var vo = delegateUnit();
                controller.Show(vo, screenPos, sceneAssets);
            }
            else if (delegateWeapon != null)
            {
                var vo = delegateWeapon();
                controller.Show(vo, screenPos, sceneAssets);
            }
        }

        private void OnRelease()
        {
            if (enabled == false)
            {
                return;
            }

            // Hide is called whichever delegate fired, and it does nothing harmful when no window
            // is focused.
            controller.Hide();
        }
    }
}
