using System.Collections;
using UnityEngine;

namespace Shared
{
    /// <summary>
    /// An effect played by its animator that destroys itself when the animation ends.
    /// </summary>
    public class AutoDestroyEffect : MonoBehaviour
    {
        private Animator animator
        {
            get { return GetComponentInChildren<Animator>(); }
        }

        public void Show()
        {
            gameObject.SetActive(true);
            StartCoroutine(DestroyAfterAnimation());
        }

        private IEnumerator DestroyAfterAnimation()
        {
            yield return Wait(1f);
            Destroy(gameObject);
        }

        /// <summary>
        /// Waits until the animation reaches normalizedTime (1 is its end).
        /// </summary>
        public IEnumerator Wait(float normalizedTime)
        {
            // 1フレーム待ってAnimatorを更新
            yield return null;
            yield return new WaitForAnimation(animator, 0, normalizedTime);
        }
    }
}
