/*
 * Displays a home-screen banner from a downloaded texture and routes its click to a scene. Show
 * either builds a sprite and binds the button to the banner's scene type, or clears the image and
 * binds a click that loads nothing.
 */
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes.Dungeon;
using Scenes.Gacha;

namespace Scenes.Home
{
    public class BannerView : BaseScript
    {
        [SerializeField]
        private Image bannerImage;

        [SerializeField]
        private Button bannerButton;

        public void Show(BannerVO vo, Texture2D texture)
        {
            if (vo != null && texture != null)
            {
                var rect = new Rect(0, 0, texture.width, texture.height);
                // The rect spans the whole texture, and a zero pivot puts the sprite's origin at
                // its bottom-left corner.
                bannerImage.sprite = Sprite.Create(texture, rect, Vector2.zero);
                bannerButton.SetListener(() => OnClick(vo.load_scene_type));
            }
            else
            {
                bannerImage.sprite = null;
                bannerButton.SetListener(() => OnClick(LoadSceneType.None));
            }
        }

        void OnClick(LoadSceneType loadSceneType)
        {
            switch (loadSceneType)
            {
                case LoadSceneType.Dungeon:
                    DungeonScene.Load(false);
                    break;
                case LoadSceneType.Gacha:
                    GachaScene.Load();
                    break;
                default:
                    break;
            }
        }
    }
}
