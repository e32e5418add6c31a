/*
 * Detail view for a stamp item that sets only the cell frame; the quantity used for pricing is
 * always one.
 */
using Core;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class ShopItemDetailTypeStampView : ShopItemDetailTypeView
    {
        [SerializeField]
        private GameObject tagPrefab;
        [SerializeField]
        private Image itemCellFrame;
        [SerializeField]
        private Sprite normalFlame;
        [SerializeField]
        private Sprite dailySpecialFlame;

        protected override void ShowContents()
        {
            // 日替わり商品枠の表示
            ShowDailySpecialFrame();
        }

        protected override int GetNum() { return 1; }
        
        // 日替わり商品枠の表示
        void ShowDailySpecialFrame()
        {
            // A set special_flg gives the daily-special frame sprite; otherwise the normal frame
            // is used.
            if (itemData.shopItem.special_flg) {
                itemCellFrame.sprite = dailySpecialFlame;
            } else {
                itemCellFrame.sprite = normalFlame;
            }
        }
        
    } 
}
