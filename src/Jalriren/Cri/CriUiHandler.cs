/*
 * Generic base for UI sound handlers. Start binds the source to the system SE cue sheet, turns off
 * autoplay and looping, caches the required component, lets subclasses hook its events, and then
 * loads the sheet.
 */
using Core;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Jalriren.Cri
{
    public class CriUiHandler<T> : CriHandlerBase where T : Component
    {
        //UnityEvent イベント
        [SerializeField]
        protected CriConsts.SeSystem _cueName;

        protected T _ui;

        /// <summary>
        /// If the manager is not initialized at Start, nothing is set up and Start does not run
        /// again, so the handler stays silent.
        /// </summary>
        private void Start()
        {
            if (!CriJalrirenManager.IsInitialized)
            {
                return;
            }
            
            var source = GetSource();
            if (source == null)
            {
                return;
            }

            source.cueSheet = CriConsts.CUE_SHEET_SE_SYSTEM;
            source.playOnStart = false;
            source.loop = false;

            _ui = GetComponent<T>();
            AddEvent();
            LoadCueSheet(source.cueSheet);
        }

        protected virtual void AddEvent()
        {

        }

        public virtual void PlaySe()
        {
            if (!CriJalrirenManager.IsInitialized)
            {
                return;
            }

            var cue = (int)_cueName;
            Debug.Log("PlaySE cueSheet:" + GetSource().cueSheet + " id:" + cue);
            Play(cue);
        }
    }
}
