/*
 * Plays a random reaction animation when the catalog chip is tapped, then returns it to the wait_l
 * animation. Init must run before any tap, since OnPointerDown uses the stored SpriteStudio root.
 */
using UnityEngine;
using UnityEngine.EventSystems;

namespace Scenes.Catalog
{
    public class DetailCharChipTap : Core.BaseScript, IPointerDownHandler
    {
        private Script_SpriteStudio_Root spriteStudioRoot;    // チップのスプライト

        private string[] animName =
        {
            "relax_l_01", //ゆったり
            "surprised_l_01", //びっくり
            "wave_l_02", //手を振る
        };

        /// <summary>
        /// True while a reaction plays; taps during it are ignored.
        /// </summary>
        private bool isAnim;
        
        public void Init(Script_SpriteStudio_Root spriteStudioRoot)
        {
            this.isAnim = false;
            this.spriteStudioRoot = spriteStudioRoot;
            InitAnim();
        }
        private void InitAnim()
        {
            var index = spriteStudioRoot.IndexGetAnimation("wait_l");
            spriteStudioRoot.AnimationPlay(index);
        }
    /// <summary>
    /// チップをタップ時
    /// </summary>
    /// <param name="eventData"></param>
        public void OnPointerDown(PointerEventData eventData)
        {
            if(isAnim) return;
            // The int overload excludes the upper bound, so the index is 0, 1 or 2.
            var randomIndex = Random.Range(0, animName.Length);
            isAnim = true;
            var index = spriteStudioRoot.IndexGetAnimation(animName[randomIndex]);
            spriteStudioRoot.AnimationPlay(index, 1);
            // When the reaction ends, the callback restores wait_l, reopens taps and removes
            // itself so it runs only once.
            spriteStudioRoot.FunctionPlayEnd = (r, o) =>
            {
                InitAnim();
                isAnim = false;
                r.FunctionPlayEnd = null;
                return true;
            };
        }
    }
}
