/*
 * Lets the player toggle attribute, icon and weapon filters. Init binds each button to one
 * position in the shared UnitListConditionInfo lists and then hides the dialog. Show syncs each
 * button's CheckOn image to the current flags before opening. Toggles write straight into the
 * shared lists, so closing through the modal button keeps the changes; only the select button
 * passes conditionInfo to onClickSelect.
 */
using UnityEngine;
using Core;
using System;
using System.Collections.Generic;
using UnityEngine.UI;

namespace Scenes.Unit
{
    public class UnitListFilterDialogView : BaseScript
    {
        [SerializeField] Button modalButton = null;
        [SerializeField] List<Button> attrButtons = null;
        [SerializeField] List<Button> iconButtons = null;
        [SerializeField] List<Button> weaponButtons = null;
        [SerializeField] Button selectButton = null;

        Action<UnitListConditionInfo> onClickSelect = null;
        UnitListConditionInfo conditionInfo;

        public void Init(Action<UnitListConditionInfo> onClickSelect, UnitListConditionInfo conditionInfo)
        {
            this.onClickSelect = onClickSelect;
            this.conditionInfo = conditionInfo;

            selectButton.SetListener(OnClickSelectButton);
            modalButton.SetListener(Hide);

            // Each loop runs over the length of a condition list, so each button list needs at
            // least that many buttons.
            for (var i = 0; i < conditionInfo.attrTypes.Count; i++)
            {
                var n = i;
                SetButtonListener(attrButtons[i], conditionInfo.attrTypes, n);
            }
            for (int i = 0; i < conditionInfo.iconTypes.Count; i++)
            {
                var n = i;
                SetButtonListener(iconButtons[i], conditionInfo.iconTypes, n);
            }
            for (int i = 0; i < conditionInfo.weaponTypes.Count; i++)
            {
                var n = i;
                SetButtonListener(weaponButtons[i], conditionInfo.weaponTypes, n);
            }

            Hide();
        }

        public void Show()
        {
            for (var i = 0; i < conditionInfo.attrTypes.Count; i++)
            {
                SetButtonStatus(attrButtons[i], conditionInfo.attrTypes[i]);
            }
            for (var i = 0; i < conditionInfo.iconTypes.Count; i++)
            {
                SetButtonStatus(iconButtons[i], conditionInfo.iconTypes[i]);
            }
            for (var i = 0; i < conditionInfo.weaponTypes.Count; i++)
            {
                SetButtonStatus(weaponButtons[i], conditionInfo.weaponTypes[i]);
            }

            gameObject.SetActive(true);
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Shows the CheckOn image for the new value and then flips the flag at index; the image is
        /// set from !array[index] before the flip, so the image and the flag end up matching.
        /// </summary>
        void SetButtonListener(Button button, List<bool> array, int index)
        {
            button.SetListener(() =>
            {
                var image = button.gameObject.FindDeep<Image>("CheckOn", true);
                image.SetActive(!array[index]);
                array[index] = !array[index];
            });
        }

        /// <summary>
        /// Looks up CheckOn under the button on every call, so each toggle button needs such a
        /// child.
        /// </summary>
        void SetButtonStatus(Button button, bool status)
        {
            var image = button.gameObject.FindDeep<Image>("CheckOn", true);
            image.SetActive(status);
        }

        /// <summary>
        /// Relies on Init having stored onClickSelect before the select button can be pressed.
        /// </summary>
        void OnClickSelectButton()
        {
            onClickSelect(conditionInfo);
            Hide();
        }
    }
}
