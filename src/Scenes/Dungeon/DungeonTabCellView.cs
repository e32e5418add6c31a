/*
 * One tab button in the dungeon tab strip, built from a texture, with a focus highlight and an
 * alert badge.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using System;
using UnityEngine.Events;

namespace Scenes.Dungeon
{
    public class DungeonTabCellView : Core.BaseScript
    {
        [SerializeField] private Image image;
        [SerializeField] private Button button;
        [SerializeField] private GameObject focus;
        [SerializeField] private GameObject alert;

        public void Init(DungeonTabVO vo, Texture2D texture, Action<DungeonTabVO, DungeonTabCellView> onClick)
        {
            // Each Init creates a sprite that covers the whole texture, pivoted at the
            // bottom-left; Dispose drops the reference to it.
            Rect rect = new Rect(0, 0, texture.width, texture.height);
            texture.wrapMode = TextureWrapMode.Clamp;
            this.image.sprite = Sprite.Create(texture, rect, Vector2.zero);
            this.button.SetListener(() => onClick.Invoke(vo, this));
            // The alert badge shows whenever vo.num is not zero, including negative values.
            this.alert.SetActive(vo.num == 0 ? false : true);
            if (vo.selectable_flg == false)
            {
                this.button.SetInteractable(false);
            }
            else
            {
                this.button.SetInteractable(true);
            }
        }

        public void Focus() 
        {
            this.focus.SetActive(true);
            // Besides turning on the highlight, focusing passes the button to
            // AppEventHandler.Select.
            AppEventHandler.Select(this.button);
        }
        public void Unfocus() => this.focus.SetActive(false);
        public override void Dispose()
        {
            this.image.sprite = null;
        }
    }
}
