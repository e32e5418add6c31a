using UnityEngine;
using UniRx;
using UniRx.Triggers;
using UnityEngine.UI;
using System.Collections;
using Shared;
using System.Collections.Generic;
using Core;
using Core.VO;

namespace Scenes.Weapon
{
    /// <summary>
    /// Shows the result of a combine: the weapon cell, the exp gain animated from the old state to
    /// the new one, the evolve marks after combining, and level-up and evolve animations. Init
    /// supplies the two follow-up callbacks and the scene used for jingles. Each button runs one
    /// callback and then closes the dialog.
    /// </summary>
    public class WeaponCombineResultDialogView : BaseScript
    {
        [SerializeField]
        private Button modalButton;

        [SerializeField]
        private GameObject levelup;

        [SerializeField]
        private GameObject evolve;

        [SerializeField]
        private WeaponCellView cellView;

        [SerializeField]
        private List<Image> evolves;

        [SerializeField]
        private GetExpView expView;

        // 武器変更するボタン
        [SerializeField]
        private Button changeWeaponButton;

        // また武器を育てるボタン
        [SerializeField]
        private Button againButton;

        private WeaponCombineScene scene;

        private WeaponVO beforeWeaponVO;
        private WeaponVO afterWeaponVO;

        private UnityEngine.Events.UnityAction onFinishClickChangeWeapon;
        private UnityEngine.Events.UnityAction onFinishClickAgain;

        public void Init(
            UnityEngine.Events.UnityAction onFinishClickChangeWeapon,
            UnityEngine.Events.UnityAction onFinishClickAgain,
            WeaponCombineScene scene)
        {
            this.onFinishClickChangeWeapon = onFinishClickChangeWeapon;
            this.onFinishClickAgain = onFinishClickAgain;

            this.scene = scene;
        }

        /// <summary>
        /// Button listeners are set again on every Show, so each time they act on this call's
        /// weapons.
        /// </summary>
        public void Show(WeaponVO beforeWeaponVO, WeaponCombineResVO resVO, Sprite icon)
        {
            gameObject.SetActive(true);

            this.beforeWeaponVO = beforeWeaponVO;
            this.afterWeaponVO = resVO.weapon;

            cellView.SetActive(true);
            cellView.SetData(this.beforeWeaponVO, icon, SortType.None);
            cellView.HideLocked();

            // The exp view gets both states. Its performance calls ShowLevelupPerformance to play
            // the level-up animation.
            expView.SetWeaponVO(this.beforeWeaponVO, resVO.weapon);
            WeaponUtil.ShowEvolves(this.evolves, this.afterWeaponVO.evolved_num, beforeWeaponVO.max_evolve_num);

            changeWeaponButton.SetListener(() => {
                OnClick(this.onFinishClickChangeWeapon);
            });

            // When the new level equals the old weapon's max level, the again button is hidden and
            // tapping the backdrop goes to changing weapons; otherwise both the backdrop and the
            // again button use the again callback.
            if(beforeWeaponVO.max_level == afterWeaponVO.level)
            {
                modalButton.SetListener(() => {
                    OnClick(this.onFinishClickChangeWeapon);
                });
                againButton.SetActive(false);
            }
            else
            {
                modalButton.SetListener(() => {
                    OnClick(this.onFinishClickAgain);
                });
                againButton.SetListener(() => {
                    OnClick(this.onFinishClickAgain);
                });
                againButton.SetActive(true);
            }

            // The evolve animation plays only when the evolve count changed, and runs alongside
            // the exp performance.
            if(beforeWeaponVO.evolved_num != afterWeaponVO.evolved_num)
            {
                StartCoroutine(ShowEvolve());
            }

            expView.StartPerformance(resVO.add_exp, ShowLevelupPerformance, 0.02f);
        }

        private void Hide()
        {
            this.beforeWeaponVO = null;
            cellView.Clear();
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Runs the callback before hiding, so the callback still sees the dialog in its open
        /// state.
        /// </summary>
        private void OnClick(UnityEngine.Events.UnityAction onClick)
        {
            onClick();
            Hide();
        }

        private void ShowLevelupPerformance() 
        {
            StartCoroutine(ShowLevelup());
        }

        /// <summary>
        /// Stops any jingle that is still playing so the level-up jingle starts cleanly, then
        /// restarts the animation from its first frame.
        /// </summary>
        public IEnumerator ShowLevelup()
        {

            levelup.SetActive(true);
            if (this.scene.jingle.IsPlaying)
            {
                this.scene.jingle.Stop();
            }
            this.scene.jingle.Play(Constant.SoundAssets.Jingle.LevelUp);

            var anim = levelup.GetComponent<Animator>();
            anim.Play("Start", 0, 0f);

            // Waits one frame after Play before waiting for layer 0 to finish, then hides the
            // object.
            yield return null;

            yield return new WaitForAnimation(anim, 0, 1f);
            levelup.SetActive(false);
        }

        private IEnumerator ShowEvolve()
        {
            evolve.SetActive(true);

            var anim = evolve.GetComponent<Animator>();
            anim.Play("Start", 0, 0f);

            yield return null;

            yield return new WaitForAnimation(anim, 0, 1f);
            evolve.SetActive(false);
        }
    }
}
