/*
 * Popup for one dungeon with an owner button and an entry button, each calling back with that
 * dungeon; it also shows the dungeon's RP and any required item.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Core.VO;
using Core;
using UnityEngine.Events;

namespace Scenes.Dungeon
{
    public class MultiEntrySelectView : Core.BaseScript
    {
        [SerializeField] Button background;
        [SerializeField] Button ownerButton;
        [SerializeField] Text ownerRp;
        [SerializeField] Text entryRp;
        [SerializeField] GameObject requiredItem;
        [SerializeField] Image requiredItemIcon;
        [SerializeField] Text requiredItemNum;
        [SerializeField] Button entryButton;
        [SerializeField] Button closeButton;

        public void Init(DungeonVO dungeon, Action<DungeonVO> onClickOwnerButton, Action<DungeonVO> onClickEntryButton, SceneAssets assets)
        {
            // The backdrop and the close button both just hide the popup.
            background.SetListener(this.Hide);
            closeButton.SetListener(this.Hide);
            ownerButton.SetListener(() => onClickOwnerButton.Invoke(dungeon));

            // Both labels show the same dungeon.rp, so an rp of 10 gives "RP 10" on each.
            ownerRp.text = "RP " + dungeon.rp.ToString();
            entryRp.text = "RP " + dungeon.rp.ToString();
            // A require_item code of 0 means no item is needed, so the item row is hidden;
            // otherwise the row's count and icon are filled.
            if (dungeon.require_item.code != 0) {
                requiredItem.SetActive(true);
                requiredItemNum.text = dungeon.require_item.num.ToString();
                requiredItemIcon.sprite = assets.Find<Sprite>(dungeon.require_item.icon_path);
            } else {
                requiredItem.SetActive(false);
            }
            
            entryButton.SetListener(() => onClickEntryButton.Invoke(dungeon));
        }

        public void Show() => this.SetActive(true);
        public void Hide() => this.SetActive(false);
    }
}
