using UnityEngine;
using UnityEngine.UI;

namespace Shared.Modal
{
    /// <summary>
    /// サーバーとの更新が２秒以内に実行された場合のロード中モーダル
    /// 雑用モーダル
    /// </summary>
    public class CommonLoading : Loading
    {
        /// <summary>
        /// Loading表示
        /// </summary>
        public override void Show()
        {
            // This view only activates itself, with no image to choose.
            SetActive(true);
        }
    }
}
