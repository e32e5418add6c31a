/*
 * Plays a one-shot character cut-in during a story, using the face sprite from a given
 * illustration and a name sprite. The caller runs Show as a coroutine, and the view hides itself
 * again when the animation ends.
 */
using System.Collections;
using Core;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Story
{
    public class StoryEffectCharCutInView : BaseScript
    {
        [SerializeField]
        private SpriteRenderer charImage;
        [SerializeField]
        private SpriteRenderer charShadow;
        [SerializeField]
        private SpriteRenderer charName;

        public IEnumerator Show(GameObject illustration, Sprite charNameSprite)
        {
            // The illustration must have an Image named "Face" somewhere below it. The same sprite
            // feeds both the character and its shadow.
            var illustrationSprite = illustration.FindDeep<Image>("Face").sprite;
            charImage.sprite = illustrationSprite;
            charShadow.sprite = illustrationSprite;
            charName.sprite = charNameSprite;
            SetActive(true);

            var anim = GetComponent<Animator>();
            anim.Play("Start", 0, 0);

            // Waiting one frame lets the Play call take effect before WaitForAnimation checks the
            // state.
            yield return null;
            yield return new WaitForAnimation(anim, 0, 1f);

            SetActive(false);
        }
    }
}
