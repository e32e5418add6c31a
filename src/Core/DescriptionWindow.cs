/*
 * Base for the popup windows: it plays the Animator's Show and Hide states and, after the hide
 * animation ends, calls back so the owner can reset the window. Show stops a pending hide
 * coroutine, so reopening during a hide cancels that callback.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Shared;

namespace Core
{
    [RequireComponent(typeof(Animator))]
    public class DescriptionWindow : BaseScript
    {
        private Coroutine hideRoutine;

        public void Show()
        {
            if (hideRoutine != null)
            {
                StopCoroutine(hideRoutine);
                hideRoutine = null;
            }
            GetComponent<Animator>().Play("Show");
        }

        public void Hide(System.Action<DescriptionWindow> onFinish)
        {
            hideRoutine = StartCoroutine(HideInternal(onFinish));
        }

        private IEnumerator HideInternal(System.Action<DescriptionWindow> onFinish)
        {
            var animator = GetComponent<Animator>();
            animator.Play("Hide");

            // Waits one frame so that the Play call has taken effect before the animation wait
            // begins.
            yield return null;
            yield return new WaitForAnimation(animator, 0, 1);

            if (onFinish != null)
            {
                onFinish(this);
            }
        }
    }
}
