/*
 * Builds the list of support players to choose from. SupportListView keeps the source list, the
 * callbacks, the display mode and the current selection, and rebuilds every SupportInfo whenever
 * the selection or the display mode changes. Each SupportInfo looks up its sprites once and routes
 * clicks and long taps to the stored callbacks. SupportCellView draws one info, shows one of three
 * stat panels for the display mode, and keeps a long tap from also counting as a click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;
using Core.VO;
using Scenes.Unit;
using System.Linq;
using UnityEngine.Events;
using Shared;

namespace Scenes.Dungeon
{
    public class SupportCellView : Shared.TableViewCell<SupportInfo>
    {
        [SerializeField] private UnitCellView unitCell;
        [SerializeField] private Image bg;
        [SerializeField] private Image titleIcon;
        [SerializeField] private Image playerNameFrame;
        [SerializeField] private Text playerName;
        [SerializeField] private Image friendIcon;
        [SerializeField] private Shared.Number rank;

        [SerializeField] private GameObject deckPowers;
        [SerializeField] private Shared.Number deckPower;
        [SerializeField] private Shared.Number power;
        [SerializeField] private Shared.Number hp;

        [SerializeField] private GameObject attrBalance;
        [SerializeField] private Shared.Number redNum;
        [SerializeField] private Shared.Number blueNum;
        [SerializeField] private Shared.Number greenNum;

        [SerializeField] private Text comment;

        [SerializeField] private LongTap longTap;
        [SerializeField] private Button button;
        [SerializeField] private GameObject selected;

        [SerializeField] private List<Sprite> nameFrames;

        /// <summary>
        /// Set when a long tap fires and cleared on release, so the button click that ends the same
        /// press is ignored.
        /// </summary>
        private bool longTapInvoked;

        public override void UpdateContent(SupportInfo info)
        {
            this.longTap.onLongTap = () => {
                this.longTapInvoked = true;
                // A long tap on a player whose real_player_flg is false still sets the flag and so
                // swallows the click, but calls no callback.
                if (info.vo.real_player_flg == false)
                {
                    return;
                }
                info.onLongTapCell.Invoke(info.vo);
            };
            // Both handlers are reassigned on each UpdateContent, so a reused cell only acts for
            // its latest info.
            this.longTap.onRelease = () => this.longTapInvoked = false;

            this.button.SetListener(() =>
            {
                if (this.longTapInvoked)
                {
                    return;
                }

                // Cells that are already selected go to onClickSelectedCell, and the others go to
                // onClickCell.
                if (info.selectedFlg)
                {
                    info.onClickSelectedCell(info.vo);
                }
                else
                {
                    info.onClickCell.Invoke(info.vo);
                }
            });
            this.selected.SetActive(info.selectedFlg);
            this.unitCell.SetData(info.vo.first_unit, info.unitIcon, SortType.Level);
            this.titleIcon.sprite = info.titleIcon;
            // nameFrames[0] marks real players and nameFrames[1] the rest; the background image
            // shows only for players that are not real.
            this.playerNameFrame.sprite = info.vo.real_player_flg == true ? this.nameFrames[0] : this.nameFrames[1];
            this.bg.SetActive(info.vo.real_player_flg == false);
            this.playerName.text = info.vo.name;
            this.friendIcon.SetActive(info.vo.friend_flg);
            this.rank.SetNum(info.vo.rank);
            // One panel is active for each of the three display types, and the switch then fills
            // only that panel's numbers.
            this.deckPowers.SetActive(info.displayType == SupportDisplayType.DeckPower);
            this.attrBalance.SetActive(info.displayType == SupportDisplayType.AttrBalance);
            this.comment.SetActive(info.displayType == SupportDisplayType.Comment);
            switch (info.displayType)
            {
                case SupportDisplayType.DeckPower:
                    this.deckPower.SetNum(info.vo.powers.deck_power);
                    this.power.SetNum(info.vo.powers.power);
                    this.hp.SetNum(info.vo.powers.hp);
                    break;
                case SupportDisplayType.AttrBalance:
                    this.redNum.SetNum(info.vo.attribute_types.red);
                    this.blueNum.SetNum(info.vo.attribute_types.blue);
                    this.greenNum.SetNum(info.vo.attribute_types.green);
                    break;
                case SupportDisplayType.Comment:
                    this.comment.text = info.vo.comment;
                    break;
            }
        }
    }

    /// <summary>
    /// Row data for one support; the title and face icons are looked up once from their asset paths
    /// at construction.
    /// </summary>
    public class SupportInfo
    {

        public DungeonSupportVO vo;
        public Sprite titleIcon;
        public Sprite unitIcon;
        public bool selectedFlg;
        public Action<DungeonSupportVO> onClickCell;
        public Action<DungeonSupportVO> onClickSelectedCell;
        public Action<DungeonSupportVO> onLongTapCell;
        public SupportDisplayType displayType;

        /// <summary>
        /// Rows default to the deck power view and to not selected.
        /// </summary>
        public SupportInfo(DungeonSupportVO vo, SceneAssets assets, Action<DungeonSupportVO> onClickCell, Action<DungeonSupportVO> onClickSelectedCell, Action<DungeonSupportVO> onLongTapCell, SupportDisplayType displayType = SupportDisplayType.DeckPower, bool selectedFlg = false)
        {
            this.vo = vo;
            this.titleIcon = assets.Find<Sprite>(vo.title.icon_path);
            this.unitIcon = assets.Find<Sprite>(vo.first_unit.face_icon_path);
            this.onClickCell = onClickCell;
            this.onClickSelectedCell = onClickSelectedCell;
            this.onLongTapCell = onLongTapCell;
            this.displayType = displayType;
            this.selectedFlg = selectedFlg;
        }
    }

    public class SupportListView : Shared.TableViewController<SupportInfo>
    {
        /// <summary>
        /// The source list and callbacks are kept so the table data can be rebuilt without a new
        /// Init.
        /// </summary>
        List<DungeonSupportVO> supports;
        SceneAssets assets;
        Action<DungeonSupportVO> onClickCell;
        Action<DungeonSupportVO> onClickSelectedCell;
        Action<DungeonSupportVO> onLongTapCell;
        SupportDisplayType displayType;
        List<DungeonSupportVO> selectedSupports = new List<DungeonSupportVO>();

        public void Init(List<DungeonSupportVO> supports, SceneAssets assets, Action<DungeonSupportVO> onClickCell, Action<DungeonSupportVO> onClickSelectedCell, Action<DungeonSupportVO> onLongTapCell)
        {
            this.supports = supports;
            this.assets = assets;
            this.displayType = SupportDisplayType.DeckPower;
            this.onClickCell = onClickCell;
            this.onClickSelectedCell = onClickSelectedCell;
            this.onLongTapCell = onLongTapCell;
            // Init always starts with an empty selection and the deck power view.
            this.selectedSupports = new List<DungeonSupportVO>();
            this.tableData = supports.Select(support => new SupportInfo(support, assets, onClickCell, onClickSelectedCell, onLongTapCell, displayType, false)).ToList();
            UpdateContents(true);
        }

        /// <summary>
        /// The given list replaces the stored selection. A support counts as selected when
        /// selectedSupports.Contains returns true for it, so the entries must match the supports
        /// list under that type's equality.
        /// </summary>
        public void UpdateSelectedFlg(List<DungeonSupportVO> selectedSupports)
        {
            this.selectedSupports = selectedSupports;
            this.tableData = supports.Select(support => new SupportInfo(support, assets, onClickCell, onClickSelectedCell, onLongTapCell, displayType, selectedSupports.Contains(support))).ToList();
            UpdateContents(false);
        }

        /// <summary>
        /// Keeps the current selection and only changes which panel every cell shows.
        /// </summary>
        public void ChangeDisplayType(SupportDisplayType displayType)
        {
            this.displayType = displayType;
            this.tableData = supports.Select(support => new SupportInfo(support, assets, onClickCell, onClickSelectedCell, onLongTapCell, displayType, selectedSupports.Contains(support))).ToList();
            UpdateContents(false);
        }
        /// <summary>
        /// Every row is a fixed 134 units tall.
        /// </summary>
        protected override float CellHeightAtIndex(int index) => 134;
    }
}
