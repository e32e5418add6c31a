using System;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Profile
{
    /// <summary>
    /// One stamp in a row of the stamp list, framed when it is the selected one.
    /// </summary>
    public class SetStampCell : BaseScript
    {
        [SerializeField] Image stampIcon;
        [SerializeField] Button button;
        [SerializeField] GameObject focus;

        [HideInInspector] public StampVO stamp;

        public void Init(StampVO stamp, Sprite icon, int selectedStampId, Action<SetStampCell> onClick)
        {
            this.stamp = stamp;
            stampIcon.sprite = icon;
            focus.SetActive(stamp.id == selectedStampId);
            // Set again on every Init because rows are rebuilt with other stamps.
            button.SetListener(() => onClick(this));
        }
    }
}
