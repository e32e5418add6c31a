/*
 * Lets the player pick exactly the dungeon's required number of support decks before departure.
 * Picks arrive from the list view, the selected-slot cells or the auto-select button, and all of
 * them go through OnSelectSupportDeck and OnUnselectSupportDeck into one selectedSupports list.
 * UpdateSelectedSupports then redraws the slots, tells the list view which decks are selected and
 * enables departure only when the count matches. Init must run first, because it sets the required
 * count, the parent scene and all the button listeners.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Scenes.Dungeon
{
    public class SupportSelectView : BaseScript
    {
        /// <summary>
        /// The list view takes the select, unselect and long-tap callbacks in Init, so taps on list
        /// rows reach this class.
        /// </summary>
        [SerializeField] SupportListView listView;
        /// <summary>
        /// Slots beyond the dungeon's npc_num are hidden in Init, so only the first
        /// requiredSupportNum cells ever show a pick.
        /// </summary>
        [SerializeField] List<SelectedSupportCellView> selectedSupportCells;
        [SerializeField] Button departureButton;
        [SerializeField] Button autoSelectButton;
        [SerializeField] Button changeDisplayTypeButton;
        [SerializeField] Text displayTypeText;
        [SerializeField] Image enemyAttrType;
        [SerializeField] List<Sprite> attrIcons;

        private List<DungeonSupportVO> supports;
        private SceneAssets assets;
        private DungeonScene scene;

        /// <summary>
        /// Holds picks in the order they were made, and that order sets which slot shows each deck.
        /// </summary>
        private List<DungeonSupportVO> selectedSupports;
        private SupportDisplayType displayType;
        /// <summary>
        /// Indexed by the integer value of displayType, so it must keep one label per value that
        /// ChangeSupportDisplayTypes can produce.
        /// </summary>
        private List<string> displayTypeStrings = new List<string>() { "表示: 戦闘力", "表示: 属性バランス", "表示: ひとこと" };
        private int requiredSupportNum;

        public void Init(List<DungeonSupportVO> supports, SceneAssets assets, DungeonVO dungeon, Action<DungeonSupportVO> onLongTapSupportCell)
        {
            this.supports = supports;
            this.assets = assets;
            this.requiredSupportNum = dungeon.npc_num;
            this.scene = GetComponentInParent<DungeonScene>();

            this.displayType = SupportDisplayType.DeckPower;
            this.selectedSupports = new List<DungeonSupportVO>();

            departureButton.SetInteractable(false);
            // The lambda reads selectedDeckIds and selectedNpcCodes when the button is pressed,
            // not at Init, so it sends the selection as it stands at that moment.
            departureButton.SetListener(() => scene.OnClickSoloDepartureButton(selectedDeckIds, selectedNpcCodes)); // 出発ボタン押下時、scene に処理を伝える
            autoSelectButton.SetListener(AutoSelectSupports);
            displayTypeText.text = displayTypeStrings[(int)displayType]; // 表示切替ボタンの文字列を決める
            changeDisplayTypeButton.SetListener(ChangeSupportDisplayTypes); // 表示切り替えイベントを設定
            enemyAttrType.sprite = attrIcons[(int)dungeon.enemy_attribute_type]; // 敵属性アイコンをセット

            for (int i = 0; i < selectedSupportCells.Count; i++)
            {
                selectedSupportCells[i].Reset();
                // With npc_num 2 and five cells, cells 0 and 1 stay visible and cells 2 to 4 are
                // hidden.
                selectedSupportCells[i].SetActive(i < requiredSupportNum); // 必要数だけ残して残りの枠を非表示にしてる
            }

            listView.Init(supports, assets, OnSelectSupportDeck, OnUnselectSupportDeck, onLongTapSupportCell);

            // If npc_num is 0, the empty selection already satisfies the requirement and the
            // button starts enabled.
            departureButton.SetInteractable(IsSupportNumSatisfied()); // 見た目上も有効化/無効化させる
        }

        /// <summary>
        /// Goes through the decks from highest to lowest deck_power and stops once the quota is
        /// filled. Decks that are already picked are skipped by OnSelectSupportDeck's Contains
        /// check. For example, with 3 required and 1 already chosen, the two strongest unchosen
        /// decks are added. OrderBy is stable, so decks with equal power keep their list order.
        /// </summary>
        public void AutoSelectSupports()
        {
            foreach (DungeonSupportVO support in supports.OrderBy(support => -support.powers.deck_power))
            {
                if (selectedSupports.Count < requiredSupportNum)
                {
                    OnSelectSupportDeck(support);
                }
                else
                {
                    break;
                }
            }
        }

        //選択しているサポートデッキを記録
        public void OnSelectSupportDeck(DungeonSupportVO support)
        {
            // まだ選択されていなくて、数も足りてない場合にクリックすると選択に追加
            if (!selectedSupports.Contains(support) && !IsSupportNumSatisfied())
            {
                scene.cri.Play(1); // 効果音
                selectedSupports.Add(support);
                UpdateSelectedSupports();
            }
        }

        //選択しているサポートデッキを記録
        public void OnUnselectSupportDeck(DungeonSupportVO support)
        {
            // Removing a deck moves each later pick down one slot on the next redraw.
            if (selectedSupports.Contains(support))
            {
                scene.cri.Play(6); // 効果音
                selectedSupports.Remove(support);
                UpdateSelectedSupports();
            }
        }


        /// <summary>
        /// Fills slot i with the i-th pick and clears the rest. It then pushes the same list to the
        /// list view and re-checks the departure condition, so every change of selection goes
        /// through here.
        /// </summary>
        private void UpdateSelectedSupports()
        {
            for (int i = 0; i < selectedSupportCells.Count; i++)
            {
                if (i < selectedSupports.Count)
                {
                    selectedSupportCells[i].SetData(selectedSupports[i], assets, OnUnselectSupportDeck);
                }
                else
                {
                    selectedSupportCells[i].Reset();
                }
            }
            listView.UpdateSelectedFlg(selectedSupports); // サポートデッキの現在の選択状態を反映
            departureButton.SetInteractable(IsSupportNumSatisfied());
        }

        private void ChangeSupportDisplayTypes()
        {
            // Steps through three display types and wraps with modulo 3, so after the third it
            // goes back to the first.
            displayType = (SupportDisplayType)(((int)displayType + 1) % 3);
            displayTypeText.text = displayTypeStrings[(int)displayType];
            listView.ChangeDisplayType(displayType);
        }

        private List<int> selectedDeckIds
        {
            // Picks backed by real players are sent by deck id.
            get { return selectedSupports.Where(support => support.real_player_flg == true).Select(support => support.deck_id).ToList(); }
        }

        private List<int> selectedNpcCodes
        {
            // The other picks are sent by npc code, so the two lists together cover every selected
            // support.
            get { return selectedSupports.Where(support => support.real_player_flg == false).Select(support => support.npc_code).ToList(); }
        }

        private bool IsSupportNumSatisfied()
        {
            // Uses exact equality, so the departure button turns on only at the required count.
            return selectedSupports.Count == requiredSupportNum;
        }

        public void Show()
        {
            SetActive(true);
        }

        public void Hide()
        {
            SetActive(false);
        }
    }
}
