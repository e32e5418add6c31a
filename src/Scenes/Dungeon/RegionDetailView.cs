/*
 * Banner image for the selected region, loaded from the scene assets by the region's image_path.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using UnityEngine.Events;

namespace Scenes.Dungeon
{
    public class RegionDetailView : Core.BaseScript
    {
        [SerializeField] private Image image;

        public void Init(RegionVO region, SceneAssets assets)
        {
            // Each Init swaps the sprite, and Show and Hide leave it alone.
            this.image.sprite = assets.Find<Sprite>(region.image_path);
        }

        public void Show() => this.SetActive(true);
        public void Hide() => this.SetActive(false);
    }
}
