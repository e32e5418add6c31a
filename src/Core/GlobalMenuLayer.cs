/*
 * Runs a global slide-out menu. A toggle opens a modal backdrop and a panel of scene buttons, and
 * Init wires each button to a scene's Load method. The current scene name is stored by
 * ShowMenuButton and cleared by ShowHomeMenu or ClearSceneName. SetButtonsInteractable compares
 * that name with each button's scene and combines the result with story-progress flags from
 * App.core.player. Opening and closing play the ShowButtons and HideButtons animation coroutines.
 * Only the hide coroutine is tracked, so a later open or close can stop it before it deactivates
 * the panel. On the Profile scene, opening the menu hides that scene's copy button and closing it
 * shows the button again.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using Shared;
using Core;
using Core.VO;

namespace Core
{
    public class GlobalMenuLayer : BaseScript
    {

        [SerializeField]
        private Toggle menuButton = null;

        [SerializeField]
        private Button modal = null;

        [SerializeField]
        private GameObject buttons = null;

        [SerializeField]
        private Button deckButton = null;

        [SerializeField]
        private Button unitButton = null;

        [SerializeField]
        private Button weaponButton = null;

        [SerializeField]
        private Button summonButton = null;

        [SerializeField]
        private Number summonNum = null;

        [SerializeField]
        private Button shopButton = null;

        [SerializeField]
        private Button homeButton = null;

        [SerializeField]
        private Button gardenButton = null;

        [SerializeField]
        private Button soloDungeonButton = null;

        [SerializeField]
        private Button multiDungeonButton = null;

        [SerializeField]
        private GameObject summonAlert = null;

        public const string SoloDungeon = "SoloDungeon";
        public const string MultiDungeon = "MultiDungeon";

        /// <summary>
        /// Holds the name of the scene the menu sits on, and an empty value excludes no button.
        /// Values such as SoloDungeon, MultiDungeon, "Deck", "Unit", "Weapon", "Gacha" and "Shop"
        /// disable the matching button. "Profile" triggers the copy-button handling instead.
        /// </summary>
        private string sceneName = string.Empty;

        /// <summary>
        /// Only the hide animation is kept. Without this handle, a pending HideButtons would still
        /// deactivate the panel after the menu had been reopened.
        /// </summary>
        private Coroutine hideCoroutine = null;

        public void Init()
        {
            ComponentExtensions.SetListener(menuButton, OnClickMenuButton);
            // The toggle passes its new isOn value. The backdrop works as a tap-outside control
            // that always closes the menu.
            ComponentExtensions.SetListener(modal, () =>
            {
                OnClickMenuButton(false);
            });

            //ホーム
            ComponentExtensions.SetListener(homeButton, Scenes.Home.HomeScene.Load);
            ComponentExtensions.SetListener(deckButton, () => Scenes.Deck.DeckScene.Load());
            ComponentExtensions.SetListener(unitButton, Scenes.Unit.UnitScene.Load);
            ComponentExtensions.SetListener(weaponButton, Scenes.Weapon.WeaponScene.Load);
            ComponentExtensions.SetListener(summonButton, Scenes.Gacha.GachaScene.Load);
            ComponentExtensions.SetListener(shopButton, Scenes.Shop.ShopScene.Load);    
            ComponentExtensions.SetListener(gardenButton, Scenes.Garden.GardenScene.Load);
            // Both dungeon buttons call DungeonScene.Load. The solo button passes false and the
            // multi button passes true.
            ComponentExtensions.SetListener(soloDungeonButton, () => Scenes.Dungeon.DungeonScene.Load(false));
            ComponentExtensions.SetListener(multiDungeonButton, () => Scenes.Dungeon.DungeonScene.Load(true));
        }

        public void ShowMenuButton(string sceneName = "")
        {
            GameObjectExtensions.SetActive(menuButton, true);

            // Until the tutorial is finished the toggle is visible but cannot be pressed.
            menuButton.interactable = App.core.player.IsTutorialFinished;

            // The empty default means no button is disabled for matching the current scene.
            this.sceneName = sceneName;
        }

        public void HideMenuButton()
        {
            GameObjectExtensions.SetActive(menuButton, false);
        }

        public void HideAll()
        {
            // Resets the toggle, the backdrop, the toggle's visibility and the panel in one call.
            // HideMenu still plays the hide animation and runs the Profile branch for whatever
            // sceneName is stored.
            this.menuButton.isOn = false;
            GameObjectExtensions.SetActive(this.modal, false);
            this.HideMenuButton();
            this.HideMenu();
        }

        public void ClearSceneName()
        {
            sceneName = string.Empty;
        }

        public void ShowHomeMenu()
        {
            // Clearing sceneName first leaves each button limited only by its story flag, and the
            // Profile branch in ShowMenu does not run.
            sceneName = string.Empty;
            ShowMenu();
        }

        private void ShowMenu()
        {
            GameObjectExtensions.SetActive(this.gardenButton, true);
            GameObjectExtensions.SetActive(this.soloDungeonButton, true);
            GameObjectExtensions.SetActive(this.multiDungeonButton, true);

            // Interactable states are recomputed on every open, so they reflect the current story
            // flags and scene.
            SetButtonsInteractable();

            // A running hide animation is stopped before the show starts. ShowButtons itself is
            // not stored, so a later HideMenu cannot stop it.
            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
                hideCoroutine = null;
            }
            StartCoroutine(ShowButtons());

            // GetScene can return null, which is why the result is checked before HideCopyButton
            // is called.
            switch (sceneName)
            {
                case "Profile":
                    var profileScene = Scenes.Profile.ProfileScene.GetScene();
                    if(profileScene != null) profileScene.HideCopyButton();
                    break;
                default:
                    break;
            }
        }

        private void HideMenu()
        {
            GameObjectExtensions.SetActive(this.gardenButton, false);
            GameObjectExtensions.SetActive(this.soloDungeonButton, false);
            GameObjectExtensions.SetActive(this.multiDungeonButton, false);

            SetButtonsInteractable();

            if (hideCoroutine != null)
            {
                StopCoroutine(hideCoroutine);
            }
            // Any earlier hide is stopped and replaced, so only the newest coroutine will
            // deactivate the panel.
            hideCoroutine = StartCoroutine(HideButtons());

            switch (sceneName)
            {
                case "Profile":
                    var profileScene = Scenes.Profile.ProfileScene.GetScene();
                    if (profileScene != null) profileScene.ShowCopyButton();
                    break;
                default:
                    break;
            }
        }

        private void OnClickMenuButton(bool isOn)
        {
            // Keeps the toggle in step when the call comes from the backdrop, which does not
            // change isOn by itself.
            menuButton.isOn = isOn;

            if (isOn) {
                GameObjectExtensions.SetActive(this.modal, true);
                ShowMenu();
            } else {
                GameObjectExtensions.SetActive(this.modal, false);
                HideMenu();
            }
        }

        private IEnumerator ShowButtons()
        {
            buttons.SetActive(true);

            var animator = GetComponent<Animator>();
            animator.Play("ShowButtons", 0, 0f);
            // Waits one frame so the Animator has processed Play before WaitForAnimation checks
            // layer 0.
            yield return null;
            yield return new WaitForAnimation(animator, 0, 1f);
        }

        private IEnumerator HideButtons()
        {
            var animator = GetComponent<Animator>();
            animator.Play("HideButtons", 0, 0f);
            yield return null;
            yield return new WaitForAnimation(animator, 0, 1f);
            // The panel is deactivated only after the animation completes. This is why stopping
            // this coroutine in ShowMenu keeps the panel visible.
            buttons.SetActive(false);
        }

        /// <summary>
        /// Each scene button needs its unlock flag from App.core.player.story and a sceneName other
        /// than its own scene. For example, on "Unit" with unit_button true, unitButton stays
        /// disabled while the other buttons follow their own flags. The home button is always
        /// enabled.
        /// </summary>
        private void SetButtonsInteractable()
        {
            //ホーム
            ComponentExtensions.SetInteractable(homeButton, true);
            ComponentExtensions.SetInteractable(gardenButton, (App.core.player.story.garden_button));                      //ガーデン
            ComponentExtensions.SetInteractable(soloDungeonButton, (App.core.player.story.dungeon_button && sceneName != SoloDungeon));       //ソロクエスト
            ComponentExtensions.SetInteractable(multiDungeonButton, (App.core.player.story.raid_button && sceneName != MultiDungeon));         //マルチクエスト
            ComponentExtensions.SetInteractable(deckButton, (App.core.player.story.deck_button && sceneName != "Deck"));
            ComponentExtensions.SetInteractable(unitButton, (App.core.player.story.unit_button && sceneName != "Unit"));
            ComponentExtensions.SetInteractable(weaponButton, (App.core.player.story.weapon_button && sceneName != "Weapon"));
            ComponentExtensions.SetInteractable(summonButton, (App.core.player.story.summon_button && sceneName != "Gacha"));
            ComponentExtensions.SetInteractable(shopButton, (App.core.player.story.shop_button && sceneName != "Shop"));
            // The summon alert badge follows the unread_summon notification flag.
            this.summonAlert.SetActive(App.core.player.notification.unread_summon);
        }
    }
}
