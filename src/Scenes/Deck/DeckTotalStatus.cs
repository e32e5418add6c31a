/*
 * Shows the selected deck's name and its summed HP, attack and power, and lets the player rename
 * the deck. On WebGL the name lives in a native input field whose value-change listener sends the
 * rename. Elsewhere a button opens a TouchScreenKeyboard that Update polls each frame until it is
 * done. The deck_name property routes reads and writes to whichever control the platform uses.
 * Init or SetDeckInfo must store _decksVO before currentDeck or UpdateDeckParam is used.
 */
using Core;
using Core.VO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Deck
{
    public class DeckTotalStatus : MonoBehaviour
    {

        [SerializeField]
        GameObject deckNameGO;

        [SerializeField]
        GameObject deckNameWebGLGO;

        [SerializeField]
        Text deckName;

        [SerializeField]
        WebGLNativeInputField deckNameWebGL;

        [SerializeField]
        Button editDeckNameBUtton;

        [SerializeField]
        Text deckPower;

        [SerializeField]
        Text deckHP;

        [SerializeField]
        Text deckAttack;

        /// <summary>
        /// Non-null only while a touch keyboard session opened by OnClickEditDeckName is pending;
        /// Update clears it once the keyboard reports done.
        /// </summary>
        TouchScreenKeyboard keyboard;

        /// <summary>
        /// Deck list shared by currentDeck, the rename callbacks and UpdateDeckParam; SetDeckInfo
        /// replaces it only when the requested deck exists.
        /// </summary>
        DecksVO _decksVO;

        public string deck_name
        {
            get
            {
                if (Application.platform == RuntimePlatform.WebGLPlayer)
                    return deckNameWebGL.text;
                else
                    return deckName.text;
            }
            set
            {
                if (Application.platform == RuntimePlatform.WebGLPlayer) deckNameWebGL.text = value;
                else deckName.text = value;
            }
        }

        /// <summary>
        /// The first deck flagged selected, or null when none is. This can differ from the deck
        /// SetDeckInfo finds by number.
        /// </summary>
        public DeckVO currentDeck
        {
            get
            {
                return
                    _decksVO.decks.FirstOrDefault(d => d.selected);
            }
        }


        public void Init(DecksVO vo)
        {
            _decksVO = vo;

            // Caps names typed in the WebGL field at 8 characters; the touch keyboard path applies
            // no such cap here.
            deckNameWebGL.maxLength = 8;
        }

        public void OnClickEditDeckName()
        {
            keyboard = TouchScreenKeyboard.Open(this.deck_name);
        }

        /// <summary>
        /// keyboard is reset after every finished session, even when the text is unchanged, so each
        /// session sends at most one rename request.
        /// </summary>
        void Update()
        {
            if (keyboard != null && keyboard.done)
            {
                if (deck_name != keyboard.text)
                {
                    App.layer.modal.ShowLoading(1.4f);
                    App.proxy.deck.ChangeName(currentDeck.id, keyboard.text)
                    .Done(vo =>
                    {
                        App.layer.modal.HideLoading();
                        // The cached entry is found by the id the server returned, and the shown
                        // name is taken from the response rather than the typed text.
                        var deck = _decksVO.decks.FirstOrDefault(d => d.id == vo.deck.id);
                        if (deck != null) deck.name = vo.deck.name;
                        deck_name = vo.deck.name;
                    })
                    .Catch(BaseScene.ShowError);
                }
                keyboard = null;
            }
        }

        public void SetDeckInfo(DecksVO decksVO, int index)
        {
            // Deck numbers are 1-based while index is 0-based, so index 0 selects the deck with
            // number 1. If no deck matches, it logs and returns without changing _decksVO, the
            // listeners or the text.
            var currentDeck = decksVO.decks.FirstOrDefault(d => d.number == index + 1);
            if (currentDeck == null)
            {
                Debug.LogError("DeckTotalStatus.SetDeckInfo, currentDeck == null, index:" + index);
                return;
            }
            _decksVO = decksVO;
            // Old listeners are removed before deck_name is assigned, so no listener from an
            // earlier call is attached while the text is set.
            if (Application.platform == RuntimePlatform.WebGLPlayer) deckNameWebGL.onValueChanged.RemoveAllListeners();
            deck_name = currentDeck.name;


            if (Application.platform == RuntimePlatform.WebGLPlayer)
            {
                deckNameWebGL.onValueChanged.RemoveAllListeners();
                // The listener captures this call's deck. Any typed value that differs from that
                // deck's name sends a ChangeName request.
                deckNameWebGL.onValueChanged.AddListener(inputStr =>
                {
                    Debug.Log("onValueChanged, inputStr:" + inputStr);
                    if (currentDeck.name != inputStr)
                    {
                        App.layer.modal.ShowLoading(1.4f);
                        App.proxy.deck.ChangeName(currentDeck.id, inputStr)
                        .Done(vo =>
                        {
                            App.layer.modal.HideLoading();
                            Debug.Log("changed deck name:" + vo.deck.name);
                            var deck = _decksVO.decks.FirstOrDefault(d => d.id == vo.deck.id);
                            if (deck != null) deck.name = vo.deck.name;
                        })
                        .Catch(BaseScene.ShowError);
                    }
                });
            }
            else
            {
                editDeckNameBUtton.SetListener(this.OnClickEditDeckName);
            }
            UpdateDeckParam(decksVO);
        }


        /// <summary>
        /// HP and attack add the full unit stats, one tenth of each sub unit's stat truncated, and
        /// weapon stats. Ids missing from the lookup lists are skipped as null. Example: unit hp
        /// 1200, sub unit hp 455 (45), weapon hp 30 gives 1275. Power is HP plus attack. Stats come
        /// from currentDeck; decksVO supplies only the lookup lists.
        /// </summary>
        public void UpdateDeckParam(DecksVO decksVO)
        {
            var unit_ids = currentDeck.deck_units.Select(u => u.unit_id);
            var sub_unit_ids = currentDeck.deck_units.Select(u => u.sub_unit_id);
            var weapon_ids = currentDeck.deck_units.Select(u => u.weapon_id);

            var deck_units = unit_ids.Select(unit_id => decksVO.units.FirstOrDefault(u => u.id == unit_id)).ToList();
            var deck_sub_units = sub_unit_ids.Select(unit_id => decksVO.units.FirstOrDefault(u => u.id == unit_id)).ToList();
            var weapons = weapon_ids.Select(weapon_id => decksVO.weapons.FirstOrDefault(w => w.id == weapon_id)).ToList();

            var unit_hp = deck_units.Where(u => u != null).Sum(u => u.total_hp);
            var sub_unit_hp = deck_sub_units.Where(u => u != null).Sum(u => (int)(u.total_hp / 10f));
            var weapon_hp = weapons.Where(w => w != null).Sum(w => w.hp);

            var unit_power = deck_units.Where(u => u != null).Sum(u => u.total_power);
            var sub_unit_power = deck_sub_units.Where(u => u != null).Sum(u => (int)(u.total_power / 10f));
            var weapon_power = weapons.Where(w => w != null).Sum(w => w.power);

            unit_hp += sub_unit_hp + weapon_hp;
            unit_power += sub_unit_power + weapon_power;
            var total = unit_hp + unit_power;

            deckHP.text = unit_hp.ToString();
            deckAttack.text = unit_power.ToString();
            deckPower.text = total.ToString();
        }

        /// <summary>
        /// Exactly one name control is visible: the WebGL field on WebGL, the text object
        /// elsewhere. HideDeckName turns both off.
        /// </summary>
        public void ShowDeckName()
        {
            var isWebGL = Application.platform == RuntimePlatform.WebGLPlayer;
            deckNameWebGLGO.SetActive(isWebGL);
            deckNameGO.SetActive(!isWebGL);
        }
        public void HideDeckName()
        {
            deckNameWebGLGO.SetActive(false);
            deckNameGO.SetActive(false);
        }
    }
}
