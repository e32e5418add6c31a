/*
 * Plays the scene's fade animations and ties them to the app-wide loading overlay, header and
 * menu. FadeOut shows the loading overlay, hides the header and menu, then plays "End". FadeIn
 * plays "Start" and only then hides the loading overlay and moves selection to the scene's first
 * target. After Dispose both coroutines stop early, so FadeIn would leave the loading overlay up.
 */
using System.Collections;
using Core;
using Shared;
using UnityEngine;

namespace Scenes
{
    public class SceneFader
    {
        BaseScene _baseScene;

        public SceneFader(BaseScene baseScene)
        {
            _baseScene = baseScene;
        }

        public void Dispose()
        {
            _baseScene = null;
        }

        public void Default()
        {
            if (_baseScene == null) return;
            var animator = _baseScene.GetComponent<Animator>();
            if (animator != null) {
                animator.Play("Default");
            }
        }

        public IEnumerator FadeIn()
        {
            if (_baseScene == null) yield break;
            var animator = _baseScene.GetComponent<Animator>();
            if (animator != null) {
                // Starting from normalized time 0 on layer 0 replays the fade even if the state is
                // already playing.
                animator.Play("Start", 0, 0f);
                yield return null;  // 必ず待たせる (Animatorの更新を待ちます)
                yield return new WaitForAnimation(animator, 0, 1.0f);   // アニメーションの終端まで待ちます
            }
            App.layer.modal.HideLoading();
            AppEventHandler.SelectFirst(_baseScene.selectFirst);
        }

        public IEnumerator FadeOut(bool showLoading = true)
        {
            if (showLoading) {
                // This comes before the null check, so the overlay still appears once the fader is
                // disposed.
                App.layer.modal.ShowLoading(1.4f);
            }
            if (_baseScene == null) yield break;
            if (App.layer.header.gameObject.activeSelf) {
                App.layer.header.Hide();
            }
            if (App.layer.menu.gameObject.activeSelf) {
                App.layer.menu.HideAll();
            }

            var animator = _baseScene.GetComponent<Animator>();
            if (animator != null) {
                animator.Play("End", 0, 0f);
                yield return null;  // 必ず待たせる (Animatorの更新を待ちます)
                yield return new WaitForAnimation(animator, 0, 1.0f);   // アニメーションの終端まで待ちます
            }
        }
    }
}
