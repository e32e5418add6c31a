/*
 * Presents the result of an experience compose: the unit's name image, attribute icon and rarity
 * stars, an animated experience gain, and a level-up effect. Init stores the two follow-up
 * callbacks and hides the dialog. Show receives the unit before and after the compose and starts
 * the animation. Whichever button is pressed runs its callback and then Hide, which also restores
 * the menu button.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Core;
using Core.VO;
using static Jalriren.Cri.CriConsts;

namespace Scenes.Unit
{
    public class UnitComposeResultDialogView : BaseScript
    {
        [SerializeField] Button modalButton;
        [SerializeField] GameObject levelup;
        [SerializeField] Image unitName;
        [SerializeField] Image weaponAttrIcon;
        [SerializeField] List<Image> rarities;
        [SerializeField] List<Image> emptyRarities;
        [SerializeField] List<Image> glows;
        [SerializeField] GetExpView expView;
        [SerializeField] Button changeUnitButton;
        [SerializeField] Button againButton;

        UnitVO beforeUnitVO;
        UnitVO afterUnitVO;
        UnityAction onFinishClickChangeUnit;
        UnityAction onFinishClickAgain;

        UnitScene scene;

        SceneAssets assets;

        /// <summary>
        /// Looked up with GetComponent on every access.
        /// </summary>
        UnitIconAssets iconAssets {
            get {
                return GetComponent<UnitIconAssets>();
            }
        }

        public void Init(UnityAction onFinishClickChangeUnit, UnityAction onFinishClickAgain, UnitScene scene, SceneAssets assets)
        {
            this.onFinishClickChangeUnit = onFinishClickChangeUnit;
            this.onFinishClickAgain = onFinishClickAgain;
            this.scene = scene;
            this.assets = assets;
            Hide();
        }

        /// <summary>
        /// Both VOs are stored before SetUnitParams runs, because it compares them to decide where
        /// the buttons lead.
        /// </summary>
        public void Show(UnitVO beforeUnitVO, UnitComposeResVO resVO)
        {
            this.beforeUnitVO = beforeUnitVO;
            this.afterUnitVO = resVO.unit;
            expView.SetUnitVO(beforeUnitVO, resVO.unit);
            gameObject.SetActive(true);
            SetUnitParams(resVO);
        }

        void SetUnitParams(UnitComposeResVO resVO)
        {
            unitName.sprite = assets.Find<Sprite>(beforeUnitVO.summon_name_path);
            weaponAttrIcon.sprite = iconAssets.GetWeaponAttrIcon(beforeUnitVO.attribute_type, beforeUnitVO.weapon_type);
            ShowRarities(beforeUnitVO.rarity_type);

            changeUnitButton.SetListener(() => OnClick(onFinishClickChangeUnit));

            // If the new level equals the unit's max level, tapping outside leads to picking
            // another unit and the again button is hidden. Otherwise both lead to composing again.
            if (beforeUnitVO.max_level == afterUnitVO.level)
            {
                modalButton.SetListener(() => OnClick(onFinishClickChangeUnit));
                againButton.SetActive(false);
            }
            else
            {
                modalButton.SetListener(() => OnClick(onFinishClickAgain));
                againButton.SetListener(() => OnClick(onFinishClickAgain));
                againButton.SetActive(true);
            }

            // ShowLevelupPerformance is passed as the callback for the experience animation.
            expView.StartPerformance(resVO.add_exp, ShowLevelupPerformance, 0.02f);
        }

        /// <summary>
        /// Lights star slots up to the unit's max rarity, filling those below the current rarity.
        /// Example: max 5, rarity 3 shows filled stars at indices 0–2 and empty ones at 3 and 4.
        /// All three lists need at least max-rarity entries.
        /// </summary>
        void ShowRarities(RarityType rarityType)
        {
            for (int num = 0; num < (int)beforeUnitVO.max_rarity_type; num++)
            {
                if ((int)rarityType > num)
                {
                    rarities[num].SetActive(true);
                    glows[num].SetActive(true);
                    emptyRarities[num].SetActive(false);
                }
                else
                {
                    rarities[num].SetActive(false);
                    glows[num].SetActive(false);
                    emptyRarities[num].SetActive(true);
                }
            }
        }

        void Hide()
        {
            beforeUnitVO = null;
            App.layer.menu.ShowMenuButton("Unit");
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The callback runs before Hide, so beforeUnitVO is still set while it runs.
        /// </summary>
        void OnClick(UnityAction onClick)
        {
            onClick();
            Hide();
        }

        void ShowLevelupPerformance()
        {
            StartCoroutine(ShowLevelup());
        }

        IEnumerator ShowLevelup()
        {
            levelup.SetActive(true);
            // Stopping a jingle that is already playing lets the level-up jingle start fresh.
            if (scene.jingle.IsPlaying)
            {
                scene.jingle.Stop();
            }
            scene.jingle.Play(Jingle.Levelup);
            Animator animator = levelup.GetComponent<Animator>();
            animator.Play("Start", 0, 0);
            // One frame passes after Play because the Animator applies the state change on its
            // next update. Waiting for the animation any earlier could read the old state.
            yield return null;
            yield return new Shared.WaitForAnimation(animator, 0, 1f);
            levelup.SetActive(false);
            yield break;
        }
    }
}
