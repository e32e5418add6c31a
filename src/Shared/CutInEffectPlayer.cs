using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace Shared
{
    /// <summary>
    /// Drives a cut-in by the states of its animator. onAnimationFinish fires when the state
    /// playing at Play ends; the cut-in itself ends with Finish, called directly or by the finish
    /// button, and Wait returns then.
    /// </summary>
    [RequireComponent(typeof(Animator))]
    public class CutInEffectPlayer : MonoBehaviour
    {
        public UnityEvent onAnimationFinish = new UnityEvent();

        private Action onFinish;
        private bool finished;
        private Button nextButton;
        private Button finishButton;

        private Animator animator
        {
            get { return GetComponent<Animator>(); }
        }

        public void Play(Button finishButton)
        {
            Play(null, finishButton);
        }

        public void Play(Action onFinish, Button finishButton = null)
        {
            this.onFinish = onFinish;
            finished = false;
            if (finishButton != null)
            {
                SetFinishButton(finishButton);
            }
            StartCoroutine(WaitForAnimationFinish());
        }

        private IEnumerator WaitForAnimationFinish()
        {
            // 1フレーム待ってAnimatorを更新
            yield return null;
            yield return new WaitForAnimation(animator);
            onAnimationFinish.Invoke();
        }

        public void SetNextButton(Button button, UnityAction onNext)
        {
            nextButton = button;
            button.SetListener(onNext);
        }

        public void SetFinishButton(Button button)
        {
            finishButton = button;
            button.SetListener(Finish);
        }

        /// <summary>
        /// The buttons are shared with the scene, so their listeners are removed before the cut-in
        /// goes away.
        /// </summary>
        public void ResetButtons()
        {
            if (nextButton != null)
            {
                nextButton.onClick.RemoveAllListeners();
                nextButton = null;
            }
            if (finishButton != null)
            {
                finishButton.onClick.RemoveAllListeners();
                finishButton = null;
            }
        }

        public bool IsCurrentState(string stateName)
        {
            return animator.GetCurrentAnimatorStateInfo(0).IsName(stateName);
        }

        public void SetState(string stateName)
        {
            animator.Play(stateName);
        }

        /// <summary>
        /// Only the first call counts.
        /// </summary>
        public void Finish()
        {
            if (finished)
            {
                return;
            }
            finished = true;
            if (onFinish != null)
            {
                onFinish();
            }
        }

        public IEnumerator Wait()
        {
            yield return new WaitUntil(() => finished);
        }
    }
}
