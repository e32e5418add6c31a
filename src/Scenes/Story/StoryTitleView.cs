/*
 * Shows a story chapter title through three animator states, Start, Loop and End, played in order
 * from a coroutine. It hides itself after a further 1.2 seconds.
 */
using System;
using System.Collections;
using Core;
using Shared;
using UnityEngine;

namespace Scenes.Story
{
    public class StoryTitleView : BaseScript
    {
        [SerializeField]
        private SpriteRenderer chapter;
        [SerializeField]
        private SpriteRenderer title;
        [SerializeField]
        private SpriteRenderer titleShadow;

        public IEnumerator Show(Sprite chapterSprite, Sprite titleSprite, Action onLoop)
        {
            SetActive(true);

            chapter.sprite = chapterSprite;
            title.sprite = titleSprite;
            titleShadow.sprite = titleSprite;
            var anim = GetComponent<Animator>();
            anim.Play("Start", 0, 0);

            // Each one-frame yield lets the preceding Play call take effect before the wait
            // begins.
            yield return null;
            yield return new WaitForAnimation(anim, 0, 1f);

            anim.Play("Loop", 0, 0);
            // Runs once, right after the Loop state begins, so the caller can start its work while
            // the title holds. onLoop must not be null.
            onLoop();

            yield return null;
            yield return new WaitForAnimation(anim, 0, 1f);

            anim.Play("End", 0, 0);
            yield return null;
            yield return new WaitForAnimation(anim, 0, 1f);

            yield return new WaitForSeconds(1.2f);

            SetActive(false);
        }
    }
}
