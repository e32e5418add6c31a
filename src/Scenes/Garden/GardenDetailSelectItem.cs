/*
 * Fills one row of a garden selection list: icon, name and click handler, then the row's extra
 * controls according to item type. Room rows stop right after the click handler, so their sub
 * button, info button, frame and placement icons are left untouched. Character rows get an
 * avatar-change sub button. Object rows of the upgradable, status-up and generatable types get an
 * info button and a level-up marker. Every other row hides these controls, and optional widgets
 * are null-checked before use.
 */
using UnityEngine.UI;
using UnityEngine;
using System;
using Core.VO;
using Scenes.Garden;

namespace Scenes.Garden
{
    public class GardenDetailSelectItem : GardenSelectItem
    {
        public override void SetData(GardenVO gardenVO, GardenItemVO vo, GardenAssets assets, Action<GardenSelectItem> onClick, Action<GardenSelectItem> onSubClick)
        {
            this.vo = vo;

            iconImage.sprite = vo.FindIcon(assets);
            iconName.text = vo.name;

            if(button != null)
                button.SetListener(() => onClick(this));
            
            if (vo.item_type == GardenItemType.Room)
            {
                //何もセットしない
                return;
            }
            else if (vo.item_type == GardenItemType.Char)
            {
                // The sub button for characters calls the same onSubClick handler that the info
                // button uses for objects.
                subButton.SetListener(() => onSubClick(this));
                subButton.SetActive(true);
                GardenUnitVO unit = vo as GardenUnitVO;
                // The avatar can be changed only when the unit has at least two avatars; with one
                // avatar the button is disabled and drawn gray.
                bool avatarChangeable = unit.available_avatars.Count > 1;
                subButton.interactable = avatarChangeable;
                subButtonFrame.color = avatarChangeable ? Color.white : Color.gray;

                // A default avatar shows the default button frame with no icon; any other avatar
                // shows the normal frame and that avatar's own icon.
                if (unit.avatar.default_flg)
                {
                    subButtonFrame.sprite = this.avatarDefaultButton;
                    subButtonIcon.sprite = null;
                }
                else
                {
                    subButtonFrame.sprite = this.avatarButton;
                    subButtonIcon.sprite = unit.avatar.FindIcon(assets);
                }
            }
            else
            {
                // Types other than room and character hide the sub button and clear its icon.
                if(subButton != null)
                    subButton.SetActive(false);
                if (subButtonIcon != null)
                    subButtonIcon.sprite = null;
            }

            if (vo.item_type == GardenItemType.Object)
            {
                GardenObjectVO objectVO = vo as GardenObjectVO;
                // Only these three object types get the info button, and it is routed to
                // onSubClick.
                if (objectVO.garden_object_type == GardenObjectType.Upgradable || objectVO.garden_object_type == GardenObjectType.StatusUp || objectVO.garden_object_type == GardenObjectType.Generatable)
                {
                    infoButton.SetListener(() => onSubClick(this));
                    infoButton.SetActive(true);

                    // レベルアップ☆表示
                    if (objectVO.can_level_up == true)
                    {
                        levelUpImage.SetActive(true);
                    }
                    else
                    {
                        levelUpImage.SetActive(false);
                    }
                }
                else
                {
                    // Other object types hide both the info button and the level-up marker.
                    infoButton.SetActive(false);
                    levelUpImage.SetActive(false);
                }
            }
            else
            {
                if (infoButton != null)
                    infoButton.SetActive(false);
                if (levelUpImage != null)
                    levelUpImage.SetActive(false);
            }

            // The frame is reset to normal and both placement icons are hidden on every call that
            // reaches this point.
            if (frame != null)
                frame.sprite = normalFrame;

            if (putIconUnit != null)
                putIconUnit.SetActive(false);
            if (putIcon != null)
                putIcon.SetActive(false);
        }
    }
}
