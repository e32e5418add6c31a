/*
 * Plays the inherited _cueName when the toggle turns on and _offCueName when it turns off, both
 * from the system SE sheet.
 */
using UnityEngine.UI;
using UnityEngine;

namespace Jalriren.Cri
{
    [RequireComponent(typeof(Toggle))]
    public class CriToggleHandler : CriUiHandler<Toggle>
    {
        [SerializeField]
        protected CriConsts.SeSystem _offCueName;

        bool _toggleFlg = false;

        protected override void AddEvent()
        {
            _ui.onValueChanged.AddListener(OnValueChanged);
        }

        void OnValueChanged(bool flg)
        {
            _toggleFlg = flg;
            PlaySe();
        }

        /// <summary>
        /// Uses the last value from onValueChanged. Before any change _toggleFlg is false, so a
        /// direct call plays the off cue.
        /// </summary>
        public override void PlaySe()
        {
            if (_toggleFlg)
            {
                base.PlaySe();
            }
            else
            {
                Play((int)_offCueName);
            }
        }
    }
}
