/*
 * Slot showing the chosen support, or an empty "未選択" state when none is set.
 */
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using UnityEngine.Events;
using System;
using Core;

namespace Scenes.Dungeon
{
    public class SelectedSupportCellView : Core.BaseScript
    {
        [SerializeField] private GameObject emptyTitleFrame;
        [SerializeField] private GameObject title;
        [SerializeField] private Image titleIcon;
        [SerializeField] private Text selectedSupportName;
        [SerializeField] private Button button;

        /// <summary>
        /// Empty state: the title is hidden, the empty frame is shown, and the Button component is
        /// disabled so the slot ignores clicks.
        /// </summary>
        public void Reset()
        {
            this.title.SetActive(false);
            this.emptyTitleFrame.SetActive(true);
            this.selectedSupportName.text = "未選択";
            this.button.enabled = false;
        }

        /// <summary>
        /// Fills the slot from the support and re-enables the button; a click passes that same
        /// support to onClick.
        /// </summary>
        public void SetData(DungeonSupportVO support, SceneAssets assets, Action<DungeonSupportVO> onClick)
        {
            this.titleIcon.sprite = assets.Find<Sprite>(support.title.icon_path);
            this.emptyTitleFrame.SetActive(false);
            this.title.SetActive(true);
            this.selectedSupportName.text = support.name;
            this.button.SetListener(() => onClick.Invoke(support));
            this.button.enabled = true;
        }
    }
}
