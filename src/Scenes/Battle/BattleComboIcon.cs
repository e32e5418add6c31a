/*
 * Shows one combo slot as a sprite from BattleComboAssets and records which of three states it is
 * in. Each state change swaps the sprite and the state together. Init has to run before any other
 * call, because the sprite lookups use the assets and weapon type it stores.
 */
using System;
using Core;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Battle
{
    public class BattleComboIcon : BaseScript
    {
        public enum State
        {
            INACTIVE,
            SELECTED_BY_OTHER,
            COMPLETED
        }

        [SerializeField]
        private Image _image;

        private BattleComboAssets _assets;

        private WeaponType _weaponType;

        private State _status;

        public void Init(WeaponType weaponType, BattleComboAssets assets)
        {
            _assets = assets;
            _weaponType = weaponType;
            // New icons start inactive, showing the inactive sprite.
            Deactivate();
        }

        /// <summary>
        /// The callback, when given, runs after the sprite and the state are set.
        /// </summary>
        public void Complete(Action callback = null)
        {
            _image.sprite = _assets.DecidedIcon(_weaponType);
            _status = State.COMPLETED;
            if (callback != null)
            {
                callback();
            }
        }

        public void SelectedByOther()
        {
            _image.sprite = _assets.SeletedIcon(_weaponType);
            _status = State.SELECTED_BY_OTHER;
        }

        public void Deactivate()
        {
            _image.sprite = _assets.InactiveIcon(_weaponType);
            _status = State.INACTIVE;
        }

        public bool IsCompleted
        {
            get
            {
                return _status == State.COMPLETED;
            }
        }

        public bool IsSelectedByOther
        {
            get
            {
                return _status == State.SELECTED_BY_OTHER;
            }
        }

        public bool IsInactive
        {
            get
            {
                return _status == State.INACTIVE;
            }
        }
    }
}
