/*
 * Battle loading modal that shows a randomly chosen sprite.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Shared.Modal
{
    /// <summary>
    /// サーバーとの更新が２秒以内に実行された場合のロード中モーダル
    /// バトル中画面遷移時に使用する
    /// </summary>
    public class BattleLoading : Loading
    {
        [SerializeField] private Image image;
        [SerializeField] private List<Sprite> sprites;

        /// <summary>
        /// Loading表示
        /// </summary>
        public override void Show()
        {
            // Random.Range with ints excludes the upper bound, so only indices 0 and 1 are used,
            // and the list needs at least two sprites.
            image.sprite = sprites[UnityEngine.Random.Range(0, 2)];
            SetActive(true);
        }
    }
}
