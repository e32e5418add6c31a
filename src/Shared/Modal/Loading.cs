/*
 * Base loading modal. Build instantiates a prefab and returns its Loading component, Show does
 * nothing until a subclass overrides it, and Close destroys the object.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Shared.Modal
{
    /// <summary>
    /// ロード中モーダル
    /// </summary>
    public class Loading : BaseWindow
    {
        /// <summary>
        /// prefabからインスタンス化して返す
        /// </summary>
        /// <param name="prefab"></param>
        /// <returns></returns>
        public static Loading Build(GameObject prefab)
        {
            var go = UnityEngine.Object.Instantiate(prefab);
            // GetComponent also finds subclasses on the prefab, such as CommonLoading or
            // BattleLoading.
            var loading = go.GetComponent<Loading>();
            if (loading == null)
            {
                Debug.unityLogger.LogError("Build", "loading == null");
                return null;
            }
            return loading;
        }

        /// <summary>
        /// Loading表示
        /// </summary>
        public virtual void Show()
        {
        }

        /// <summary>
        /// Close処理
        /// </summary>
        /// <param name="onClose"></param>
        public override void Close(Action onClose = null)
        {
            // Destroy takes effect at the end of the frame, so onClose runs while the object still
            // exists.
            UnityEngine.Object.Destroy(gameObject);
            if (onClose != null)
            {
                onClose();
            }
        }
    }
}
