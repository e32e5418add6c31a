/*
 * Shows one event item's icon and count. Init stores the scene assets used to look up icons and
 * starts the view hidden; SetItemWithShow fills in an item and shows it.
 */
using Shared;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;

namespace Scenes.Home
{
    /// <summary>
    /// イベントアイテムの表示
    /// </summary>
    public class EventItemView : BaseScript
    {
        [SerializeField] private Image itemIcon;
        [SerializeField] private Number num;

        private SceneAssets sceneAssets;

        /// <summary>
        /// 初期化
        /// </summary>
        /// <param name="sceneAssets"></param>
        public void Init(SceneAssets sceneAssets)
        {
            // Must run before SetItemWithShow, which looks up the icon in these assets by the
            // item's icon_path.
            this.sceneAssets = sceneAssets;
            Hide();
        }

        /// <summary>
        /// 表示するイベントアイテムを設定する
        /// </summary>
        /// <param name="eventItemVO"></param>
        public void SetItemWithShow(ItemVO eventItemVO)
        {
            // アイテムの所持数
            this.num.SetNum(eventItemVO.num);

            // アイテムアイコン
            itemIcon.sprite = this.sceneAssets.Find<Sprite>(eventItemVO.icon_path);

            // 表示
            this.gameObject.SetActive(true);
        }

        /// <summary>
        /// 非表示にする
        /// </summary>
        public void Hide()
        {
            this.gameObject.SetActive(false);
        }
    }
}
