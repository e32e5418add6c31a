/*
 * Buff popup showing an icon texture and a label. Show activates it and starts a coroutine that
 * waits one frame, then waits for the animator's state to finish, and then passes the balloon to
 * the callback. The balloon does not deactivate itself; that is left to Hide.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Shared;
using Core;
using Core.VO;

namespace Scenes.Battle
{
    public class BattleBuffBalloon : MonoBehaviour
    {
        [SerializeField] private RawImage icon;
        [SerializeField] private Text iconName;
        [SerializeField] private Animator animator;

        public void SetData(Texture2D tex, string str)
        {
            icon.texture = tex;
            iconName.text = str;
        }

        public IEnumerator ShowCoroutine(Action<BattleBuffBalloon> callback)
        {
            // The one-frame wait lets the animator enter its state after activation before
            // WaitForAnimation checks it.
            yield return null;
            yield return new WaitForAnimation(animator, 0, 1.0f);
            if (callback != null)
            {
                callback(this);
            }
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        public void Show(Action<BattleBuffBalloon> callback)
        {
            gameObject.SetActive(true);
            StartCoroutine(ShowCoroutine(callback));
        }
    };
}
