/*
 * Confirmation dialog for leaving a room. Tapping the background or cancel hides it, and the exit
 * button hands off to the caller.
 */
using Core;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.DungeonEntry
{

    public class DungeonEntryExitConfirmView : BaseScript
    {
        [SerializeField] Button backGround;
        [SerializeField] Button cancelButton;
        [SerializeField] Button exitButton;

        public void Init(Action onClickExitButton)
        {
            backGround.SetListener(Hide);
            cancelButton.SetListener(Hide);
            // Only the callback runs here. The dialog itself is not hidden.
            exitButton.SetListener(() => { onClickExitButton(); });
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
