/*
 * Sets up a shop tab toggle with an optional click action, an optional texture for the off state
 * and an empty label, then activates the object. Dispose releases the sprite and the label before
 * the base cleanup.
 */
using System;
using Core;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Shop
{
    public  class ShopToggleButtonView : BaseScript
    {
        [SerializeField]
        private Image toggleOffImage;
        [SerializeField]
        private Image toggleOnImage;
        [SerializeField]
        private Text description;

        public void Init(string description, Action onClick = null, Texture2D offTexture = null)
        {
            // ボタンの処理
            if (onClick != null) {
                var toggle = GetComponent<Toggle>();
                // The action runs only when the toggle turns on, not when it turns off.
                toggle.SetListener((bool isOn) => {
                    if(isOn) onClick();
                });
            }
            
            if (offTexture != null) {
                var rect = new Rect(0, 0, offTexture.width, offTexture.height);
                offTexture.wrapMode = TextureWrapMode.Clamp;
                // The sprite covers the whole texture with its pivot at the bottom-left corner,
                // and Clamp stops edge pixels from wrapping around.
                toggleOffImage.sprite = Sprite.Create(offTexture, rect, Vector2.zero);
            }

            this.description.text = string.Empty;
            SetActive(true);
        }

        public override void Dispose()
        {
            toggleOffImage.sprite = null;
            description.text = null;
            base.Dispose();
        }
    }
}
