/*
 * Lays out a list of titles as a grid in a scrolling table, five per row, with a fixed row height.
 * Init stores the titles, the asset store and the click handler, and Show must come after it. Show
 * chunks those titles into rows, looks up each title's icon sprite by icon_path, builds one row
 * entry per chunk and then refreshes the table.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.Events;

namespace Scenes.Profile
{
    public class TitleListParentView : TableViewController<TitleListInfo>
    {
        [HideInInspector]
        public List<TitleVO> titleVOs;
        SceneAssets assets;

        public UnityAction<TitleListCellView> onInit;
        public UnityAction<TitleListCellView> onClick;
        public UnityAction<TitleListCellView> onLongTap;

        public Func<List<WeaponVO>, List<WeaponVO>> onfiltered;
        private List<int> displayWeaponIds;

        private const int colNum = 5;

        protected override float CellHeightAtIndex(int index)
        {
            return 155f;
        }

        public void Init(List<TitleVO> titleVOs, SceneAssets assets, UnityAction<TitleListCellView> onClick = null)
        {
            this.titleVOs = titleVOs;
            this.assets = assets;
            this.onClick = onClick;
        }

        public void Show(bool scrollTop, int currentId, int selectedId = 0)
        {
            // Twelve titles, for example, become rows of 5, 5 and 2; a sprite that is not loaded
            // comes back null from Find.
            tableData = DivideList(titleVOs, colNum).Select(titles =>
            {
                var spriteList = titles.Select((TitleVO title) => assets.Find<Sprite>(title.icon_path)).ToList();
                return new TitleListInfo(titles, spriteList, onClick, currentId, selectedId);
            }).ToList();
            UpdateContents(scrollTop);
        }

        //-- List休め込み
        private List<List<TitleVO>> DivideList(List<TitleVO> srcList, int divideNum)
        {
            return srcList.Select((v, i) => new {v, i}).GroupBy(v => v.i / divideNum).Select(g => g.Select(v => v.v).ToList()).ToList();
        }
    }
}
