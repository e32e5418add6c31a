/*
 * Runs the confirmation dialog for applying a custom, showing the required items, the player's
 * currency beside the required currency, and the status gains. Init stores the scene, hands the
 * owned items to the items view and wires the buttons. UpdateItemList swaps in a new owned-item
 * list that later Shows use. Show builds one icon per required item, fills every subview and
 * activates the dialog.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using Core;
using Scenes.Item;
using Shared;

namespace Scenes.Unit
{
    public class UnitCustomConfirmDialogView : BaseScript
    {
        [SerializeField] Text customName;
        [SerializeField] UnitCustomStatusView statusView;
        [SerializeField] UnitCustomItemsView itemsView;
        [SerializeField] UnitCustomCurrencyView currencyView;
        [SerializeField] UnitCustomCurrencyView requireCurrencyView;
        [SerializeField] Button modal;
        [SerializeField] Button customButton;
        [SerializeField] Button cancelButton;

        UnitScene scene;

        public void Init(UnitScene scene, UnitShowCustomResVO vo, Action onCustomClick)
        {
            this.scene = scene;
            itemsView.Init(scene, vo.items);
            modal.SetListener(Hide);
            // The custom button only invokes the given callback and does not call Hide here, so
            // any closing after a custom is up to that callback.
            customButton.SetListener(() => onCustomClick());
            cancelButton.SetListener(Hide);
        }

        public void UpdateItemList(List<ItemVO> vos)
        {
            itemsView.UpdateItemVOs(vos);
        }

        public void Show(UnitCustomMasterVO vo, CurrencyVO currency, SceneAssets assets)
        {
            customName.text = vo.name;
            // Icons missing from the assets stay as null in their slots, so the sprite list keeps
            // in step with require_items.
            List<Sprite> sprites = new List<Sprite>();
            foreach (var item in vo.require_items)
            {
                Sprite sprite = assets.Find<Sprite>(item.icon_path);
                sprites.Add(sprite);
            }
            itemsView.Show(vo, sprites);
            // currencyView shows what the player holds, while requireCurrencyView shows the cost
            // and colors each amount against those holdings.
            currencyView.Init(currency);
            currencyView.Show();
            requireCurrencyView.Init(vo.require_currency, currency);
            requireCurrencyView.Show();
            statusView.Init(vo, assets);
            // The custom button can be pressed only when the custom is available and not yet
            // applied.
            customButton.SetInteractable(vo.can_custom && !vo.has_custom);
            gameObject.SetActive(true);
        }

        public void Hide()
        {
            scene.canSwipe = true;
            gameObject.SetActive(false);
        }
    }
}
