/*
 * Shows one item with the dungeons returned for its code. Open shows a loading overlay, stores the
 * item, icon and sound source, activates the window and requests the dungeon list. When the
 * request succeeds, the base window opens, Init fills the item cell, texts, stamina numbers and
 * dungeon list, and the overlay is hidden. On failure the error is shown and the overlay is not
 * hidden here. Choosing a dungeon plays a sound, loads that dungeon directly and closes the
 * window.
 */
using System;
using System.Collections.Generic;
using Core;
using Core.VO;
using Scenes.Dungeon;
using Shared;
using Shared.Modal;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;
using Number = Shared.Number;

namespace Scenes.Item
{
    public class ItemDungeonListWindow : BaseWindow
    {
        [SerializeField] ItemCellView itemCell;
        [SerializeField] Text itemName;
        [SerializeField] Text itemDescription;
        [SerializeField] Number stamina;
        [SerializeField] Number maxStamina;
        [SerializeField] ItemDungeonListView dungeonListView;
        [SerializeField] Button modal;
        [SerializeField] GameObject notice;

        ItemVO itemVO;
        Sprite itemIcon;
        CriAtomSource cri;

        public void Open(ItemVO itemVO, Sprite itemIcon, CriAtomSource cri)
        {
            App.layer.modal.ShowLoading(1.4f);
            
            this.itemVO = itemVO;
            this.itemIcon = itemIcon;
            this.cri = cri;
            
            SetActive(true);

            // Init runs only from this callback, so itemVO and itemIcon are already stored when it
            // reads them.
            LoadPresentsAndAssets(itemVO.code, (List<DungeonVO> vo) =>
            {
                base.Open(null);
                Init(vo);
                App.layer.modal.HideLoading();
            });
        }

        void LoadPresentsAndAssets(int itemCode, Action<List<DungeonVO>> onFinish)
        {
            App.proxy.item.DungeonList(itemCode)
                .Done((vo) => { onFinish(vo); })
                .Catch((ex) => { BaseScene.ShowError(ex); });
        }

        public void Init(List<DungeonVO> vo)
        {
            itemCell.SetData(itemVO, itemIcon, true);
            itemName.text = itemVO.name;
            itemDescription.text = itemVO.description;

            maxStamina.SetNum(App.core.player.stamina.max_stamina);
            // Stamina above the maximum is drawn with an extra argument to SetNum; otherwise the
            // one-argument form is used.
            if (App.core.player.stamina.stamina > App.core.player.stamina.max_stamina)
            {
                stamina.SetNum(App.core.player.stamina.stamina, 4046664703);
            }
            else
            {
                stamina.SetNum(App.core.player.stamina.stamina);
            }

            dungeonListView.Init(vo, OnClickDungeonCell);

            // An empty list hides the table and shows the notice instead.
            if (vo.Count > 0)
            {
                dungeonListView.SetActive(true);
                notice.SetActive(false);
            }
            else
            {
                dungeonListView.SetActive(false);
                notice.SetActive(true);
            }

            modal.SetListener(() => { CloseAndDispose(); });
        }

        public void OnClickDungeonCell(DungeonVO vo)
        {
            cri.Play(1);
            DungeonScene.LoadDirectDungeon(vo);
            Close();
        }

        void CloseAndDispose()
        {
            Close();
        }
    }
}
