/*
 * Drives the pop-up battle menu. Init fills the region and dungeon names, wires the surrender
 * button, initializes every BattleDeckCard under the deck object and loads the saved long-tap
 * flag. SetUnitData then shows one card per unit and hides the rest. Show reloads the saved
 * long-tap flag into the toggle, and Hide writes the auto flag, the speed and the long-tap choice
 * back through the player proxy, so settings are read on opening and written on closing. Init has
 * to run before SetUnitData, because deckCards is empty until Init fills it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace Scenes.Battle {
    //********************************************************************************
    /// バトルメインメニュークラスです。
    //********************************************************************************
    public class BattleMainMenu : MonoBehaviour {
        /// <summary>
        /// Only this child is animated by Show's pop-up effect, while the whole gameObject is what
        /// gets enabled and disabled.
        /// </summary>
        [SerializeField] private GameObject window;
        [SerializeField] private GameObject deck;
        [SerializeField] private Text regionName;
        [SerializeField] private Text dungeonName;
        [SerializeField] private Button surrenderButton; //降参ボタン
        [SerializeField] private Toggle useLongTap;
        [SerializeField] private BattleButtons battleButtons;

        /// <summary>
        /// Built in Init in the order GetComponentsInChildren returns the cards, and that order
        /// decides which unit each card shows.
        /// </summary>
        private List<BattleDeckCard> deckCards;
        /// <summary>
        /// Reads the toggle live, so it reflects a change the player has made even before Hide
        /// saves it.
        /// </summary>
        public bool isUseLongTap {
            get { return useLongTap.isOn; }
        }

        /// <summary>
        /// A time scale of 2 or more counts as Fastest and anything lower as Normal. For example, 3
        /// maps to Fastest, while 1.5 and 0 (a paused game) both map to Normal.
        /// </summary>
        public static Proxies.PlayerProxy.BattleSpeedType GetSpeedType(float timeScale) {
            if (timeScale >= 2f) {
                return Proxies.PlayerProxy.BattleSpeedType.Fastest;
            }
            return Proxies.PlayerProxy.BattleSpeedType.Normal;
        }

        /// <summary>
        /// Stored by Init after the button listener is wired, which is fine because the listener
        /// reads this field only when clicked.
        /// </summary>
        private Action _surrenderCallback; //降参後のコールバック

        //********************************************************************************
        /// バトルメインメニューのセットアップを行います。
        //********************************************************************************
        public void Init(BattleStartVO vo, SceneAssets sceneAssets, IconAssets iconAssets, Action surrenderCallback) {
            regionName.text = vo.region_name;
            dungeonName.text = vo.dungeon_name;
            // If no callback was given, clicking does nothing and the menu stays open. Otherwise
            // the callback runs first, and then Hide closes the menu and saves the settings.
            surrenderButton.SetListener(() => {
                if (_surrenderCallback != null) {
                    _surrenderCallback.Invoke();
                    Hide();
                }
            });

            //カード情報をセットアップ
            deckCards = deck.GetComponentsInChildren<BattleDeckCard>().Select(c => c.Init(sceneAssets, iconAssets)).ToList();

            _surrenderCallback = surrenderCallback;
            // Sets the toggle from the stored player setting so it is correct before the menu is
            // first shown.
            LoadBattleSetting();
        }

        //********************************************************************************
        /// バトルメインメニューにキャラクターのデータをセットします。
        //********************************************************************************
        public void SetUnitData(Core.Battle.PlayerUnit playerUnit) {
            // Index i selects both the card and the unit. If there are fewer units, the extra
            // cards are hidden, and if there are more units than cards, the extra units get no
            // card.
            for (var i = 0; i < deckCards.Count; i++) {
                var deckCard = deckCards[i];
                if (i < playerUnit.units.Count) {
                    deckCard.SetActive(true);
                    deckCard.SetData(playerUnit.units[i]);
                } else {
                    deckCard.SetActive(false);
                }
            }
        }

        //********************************************************************************
        /// バトルメインメニューに宝箱のデータをセットします。
        //********************************************************************************
        public void SetTreasureData() {
        }

        //********************************************************************************
        /// バトルメインメニューを表示します。
        //********************************************************************************
        public void Show() {
            gameObject.SetActive(true);
            // The window grows from 80% of its width and height to its normal size over 0.2
            // seconds.
            iTween.ScaleFrom(window, new Vector3(0.8f, 0.8f, 1f), 0.2f); //ポップアップ演出
            // Reloads the stored flag each time the menu opens, overwriting whatever the toggle
            // currently shows.
            LoadBattleSetting();
        }

        //********************************************************************************
        /// バトルメインメニューを非表示にします。
        //********************************************************************************
        public void Hide() {
            gameObject.SetActive(false);
            // Saving happens on every hide, including the one triggered by surrendering.
            UpdateBattleSetting();
        }

        //********************************************************************************
        /// プレイヤー設定を読み込みます。
        //********************************************************************************
        public void LoadBattleSetting() {
            PlayerSettingVO playerSetting = App.core.player.player_setting;
            useLongTap.isOn = playerSetting.battle_long_tap_detail;
        }

        //********************************************************************************
        /// プレイヤー設定を更新します。
        //********************************************************************************
        public void UpdateBattleSetting(Action onFinish = null) {
            // The speed is taken from Time.timeScale at the moment of the call. onFinish runs only
            // after the proxy request completes, and it may be null.
            App.proxy.player
                .UpdatePlayerSettingForBattle(battleButtons.auto_flg, GetSpeedType(Time.timeScale), useLongTap.isOn)
                .Done(_ => { onFinish?.Invoke(); });
        }
    }
}
