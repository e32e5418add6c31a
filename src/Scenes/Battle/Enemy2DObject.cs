/*
 * Controls one enemy's sprite: color fades for appearing and leaving, a hit shake, and the attack
 * animation. Start collects the SpriteRenderers under the child named Base, takes its Animator,
 * adds a ShakeUnit, and starts the sprite as transparent black. It also hooks the Base's
 * EnemyEventRegister so that each OnAttack call sets attacking. FadeIn and FadeOut make iTween
 * call SetColor by its name, so that method must keep its name. PlayAttackMotion and the attacking
 * flag let other code wait for the moment of the hit.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Core.Battle;
using Shared;

namespace Scenes.Battle
{
    public class Enemy2DObject : Core.BaseScript
    {
        [SerializeField]
        GameObject _base;
        [SerializeField]
        Animator _animator;
        [SerializeField]
        ShakeUnit _shakeUnit;
        [SerializeField]
        EnemyEventRegister _eventRegister;
        List<SpriteRenderer> _baseRenderers;
        /// <summary>
        /// Set true by the OnAttack callback, or at the end of PlayAttackMotion if the callback has
        /// not fired.
        /// </summary>
        public bool attacking;

        protected override void Start()
        {
            base.Start();

            // Serialized values are replaced here by lookups under Base.
            _base = gameObject.FindDeep("Base");
            // Inactive children are included, so renderers enabled later are tinted too.
            _baseRenderers = _base.GetComponentsInChildren<SpriteRenderer>(true).ToList();

            _animator = _base.GetComponent<Animator>();
            _shakeUnit = gameObject.AddComponent<ShakeUnit>();

            SetColor(GetInitColor());

            attacking = false;

            _eventRegister = _base.GetComponent<EnemyEventRegister>();
            _eventRegister.onAttackCallback = () =>
            {
                attacking = true;
            };
        }

        public override void Dispose()
        {
            _shakeUnit = null;
            _animator = null;
            if (_baseRenderers != null)
            {
                _baseRenderers.Clear();
                _baseRenderers = null;
            }
            _base = null;
        }

        // フェードイン
        public IEnumerator FadeIn()
        {
            // Runs in two phases: transparent black to opaque black in 0.2 s, then black to white
            // in 0.7 s. The coroutine waits only for the first phase, so it returns while the
            // second is still running.
            var hash = new Hashtable();
            hash.Add("from", GetInitColor());
            hash.Add("to", GetIntermediateColor());
            hash.Add("time", 0.2f);
            hash.Add("speed", 1.0f);
            hash.Add("delay", 0.0f);
            hash.Add("easeType", iTween.EaseType.linear);
            hash.Add("loopType", iTween.LoopType.none);
            hash.Add("onupdate", "SetColor");
            hash.Add("onupdatetarget", this.gameObject);
            iTween.ValueTo(gameObject, hash);

            yield return new WaitForSeconds(0.2f);

            hash = new Hashtable();
            hash.Add("from", GetIntermediateColor());
            hash.Add("to", GetNormalColor());
            hash.Add("time", 0.7f);
            hash.Add("speed", 1.0f);
            hash.Add("delay", 0f);
            hash.Add("easeType", iTween.EaseType.linear);
            hash.Add("loopType", iTween.LoopType.none);
            hash.Add("onupdate", "SetColor");
            hash.Add("onupdatetarget", this.gameObject);
            iTween.ValueTo(gameObject, hash);
        }

        // フェードアウト
        public IEnumerator FadeOut()
        {
            // The reverse of FadeIn: white to black in 0.6 s, then the Animator is frozen and
            // black fades to transparent in 0.3 s with easeInExpo. Unlike FadeIn, it waits for
            // both phases.
            var hash = new Hashtable();
            hash.Add("from", GetNormalColor());
            hash.Add("to", GetIntermediateColor());
            hash.Add("time", 0.6f);
            hash.Add("delay", 0f);
            hash.Add("easeType", iTween.EaseType.linear);
            hash.Add("loopType", iTween.LoopType.none);
            hash.Add("onupdate", "SetColor");
            hash.Add("onupdatetarget", this.gameObject);
            iTween.ValueTo(gameObject, hash);

            yield return new WaitForSeconds(0.6f);

            _animator.speed = 0.0f;
            _animator.enabled = false;

            hash = new Hashtable();
            hash.Add("from", GetIntermediateColor());
            hash.Add("to", GetInitColor());
            hash.Add("time", 0.3f);
            hash.Add("delay", 0f);
            hash.Add("easeType", iTween.EaseType.easeInExpo);
            hash.Add("loopType", iTween.LoopType.none);
            hash.Add("onupdate", "SetColor");
            hash.Add("onupdatetarget", this.gameObject);
            iTween.ValueTo(gameObject, hash);

            yield return new WaitForSeconds(0.3f);
        }

        /// <summary>
        /// The three tween colors: init is transparent black, intermediate is opaque black (a
        /// silhouette), and normal is opaque white, which leaves sprite colors unchanged under the
        /// multiplied tint.
        /// </summary>
        private Color GetInitColor()
        {
            var color = Color.black;
            color.a = 0.0f;
            return color;
        }

        private Color GetIntermediateColor()
        {
            var color = Color.black;
            color.a = 1.0f;
            return color;
        }

        private Color GetNormalColor()
        {
            var color = Color.white;
            color.a = 1.0f;
            return color;
        }

        /// <summary>
        /// Called by iTween on each update with the interpolated color; destroyed renderers are
        /// skipped. Reading .material gives each renderer its own material instance.
        /// </summary>
        void SetColor(Color color)
        {
            foreach (var renderer in _baseRenderers)
            {
                if (renderer == null)
                {
                    continue;
                }

                renderer.material.color = color;
            }
        }

        public void Shake()
        {
            // Also covers calls after Dispose, which clears _shakeUnit.
            if (_shakeUnit == null)
            {
                return;
            }

            _shakeUnit.StartShake();
        }

        public IEnumerator PlayAttackMotion()
        {
            // Cleared first so that the flag reflects only this attack.
            attacking = false;

            _animator.Play("attack_f", 0, 0.0f);

            // One frame is yielded so that Play has taken effect before WaitForAnimation checks
            // the state.
            yield return null;

            yield return new WaitForAnimation(_animator, 0, 1f);

            //ダメージ表示のタイミングがアニメーションと合ってないため、
            //遅延した場合でも待てるように
            if (!attacking)
            {
                attacking = true;
            }

            // Switches to astay_f once the attack has played through.
            _animator.Play("astay_f", 0, 0.0f);
        }
    }
}
