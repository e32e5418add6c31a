/*
 * Plain data for a shop entry: its record, texture, click action and toggle group.
 */
using System;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public class ShopInfo
    {
        public ShopVO shopVO;
        public Texture2D shopTexture;
        public Action onClick;
        public ToggleGroup toggleGroup;
    }
}
