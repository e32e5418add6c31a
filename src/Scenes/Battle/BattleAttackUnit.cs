/*
 * Turns a deck card into a tappable hand card in battle. Init wires the button click and the long
 * tap to open the menu's card description, SetNextUnit fills the card from a unit and its
 * next-unit data, and Hide clears it. The main menu's isUseLongTap setting picks which gesture
 * opens the description, so only one of the two handlers acts. The card also holds the next unit's
 * curse state until ClearCurseInfo resets it.
 */
using Core.Battle;
using Shared;
using UnityEngine;
using UnityEngine.UI;

using Core.Battle.Message;

namespace Scenes.Battle
{
    public class BattleAttackUnit : BattleDeckCard
    {
        [SerializeField]
        Image spFrame;

        [SerializeField]
        Button button;

        [SerializeField]
        LongTap _longTap;

        [SerializeField]
        bool _interactable;
        public bool interactable
        {
            get { return _interactable; }
            set
            {
                _interactable = value;
                _longTap.interactable = true;
            }
        }

        /// <summary>
        /// Set in Init; the tap handlers read both menu and cardDesc, and Dispose clears them.
        /// </summary>
        public BattleMenu menu { get; private set; }

        public CardDescription cardDesc { get; private set; }

        public void Init(
            SceneAssets sceneAssets,
            IconAssets iconAssets,
            BattleMenu menu
        )
        {
            // The base Init stores the asset sources and resets unit to an empty placeholder.
            Init(sceneAssets, iconAssets);

            this.menu = menu;
            this.cardDesc = menu.cardDesc;

            button.onClick.AddListener(() => OnClick());

            // This is an assignment rather than an added listener, so calling Init again replaces
            // the long-tap handler instead of stacking a second one.
            _longTap.onLongTap = () => OnLongTap();

            interactable = true;
        }

        public override void Dispose()
        {
            menu = null;
            cardDesc = null;
            button.onClick.RemoveAllListeners();
            base.Dispose();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
            // A hidden card holds an empty unit and normal scale, so a later SetNextUnit starts
            // from a reset card.
            this.unit = AllyUnit.Empty();
            this.transform.localScale = Vector3.one;
        }

        public void SetNextUnit(AllyUnit unit, NextUnit nextUnit)
        {
            // Data and curse state are set before activation, so the card appears already filled.
            SetData(unit, nextUnit.sp_ability_flg);
            SetCurseInfo(nextUnit);
            gameObject.SetActive(true);
        }

        public bool curse_flg { get; private set; }

        public int curse_damage { get; private set; }

        public void ClearCurseInfo()
        {
            curse_flg = false;
            curse_damage = 0;
        }

        void SetCurseInfo(NextUnit nextUnit)
        {
            curse_flg = nextUnit.curse_flg;
            curse_damage = nextUnit.curse_damage;
        }

        void SetData(AllyUnit unit, bool sp_ability_flg)
        {
            SetData(unit);
            // The SP frame is shown only when the next unit's sp ability flag is set.
            spFrame.SetActive(sp_ability_flg);
        }

        void OnClick()
        {
            // Both handlers ignore input while interactable is false. With isUseLongTap off, a
            // click opens the description and a long tap does nothing; with it on, the reverse
            // holds.
            if (!interactable) { return; }

            Debug.Log("BattleAttackUnit.OnClick");
            if (!menu.mainMenu.isUseLongTap)
            {
                cardDesc.Show(unit);
            }
        }

        void OnLongTap()
        {
            if (!interactable) { return; }

            Debug.Log("BattleAttackUnit.OnLongTap");
            if (menu.mainMenu.isUseLongTap)
            {
                cardDesc.Show(unit);
            }
        }
    }
}
