/*
 * Drives the custom tab for one unit. Init stores the scene, unit and currency from the server
 * response and fills the list; tapping an icon opens either a confirm dialog or a condition
 * dialog. Confirming raises a yes/no window, then sends the unit proxy's Custom request. For
 * Avatar or Hassyo customs, the new illustration is loaded and two cached responses are cleared
 * first. AfterCustomProc then pushes the returned unit, list, currency and items into the scene
 * and sub-views. customVO holds the last tapped entry and is read by the confirm path, so
 * OnClickCustomIcon must run before OnClickCustomButton.
 */
using System.Collections;
using System.Collections.Generic;
using Core;
using Core.VO;
using Shared.Modal;
using UniRx;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitCustomView : BaseScript
  {
    // ***** Serialize Fields
    [SerializeField]
    private Text noticeText;

    [SerializeField]
    private UnitCustomListView customListView;

    [SerializeField]
    private UnitCustomCurrencyView currencyView;

    [SerializeField]
    private UnitCustomConditionDialogView conditionDialog;

    [SerializeField]
    private UnitCustomConfirmDialogView confirmDialog;

    // ***** Private fileds
    private UnitScene scene;
    private SceneAssets assets;
    private UnitVO unit;
    private CurrencyVO currency;
    private UnitCustomMasterVO customVO;

    public UnitCustomView()
    {
    }

    public void Init(UnitScene unitScene, UnitShowCustomResVO vo, SceneAssets assets)
    {
      scene = unitScene;
      unit = vo.unit;
      this.assets = assets;
      currency = vo.currency;

      // The list is filled even when empty; the branch below decides whether it stays visible. The
      // currency view and both dialogs are set up only when there is at least one entry, because
      // otherwise the list is hidden.
      customListView.Show(vo.max_row, vo.customs, OnClickCustomIcon);
      if (vo.customs.Count > 0)
      {
        noticeText.SetActive(false);
        customListView.SetActive(true);
        currencyView.Init(currency);
        currencyView.Show();
        conditionDialog.Init(scene);
        confirmDialog.Init(scene, vo, OnClickCustomButton);
      }
      else
      {
        noticeText.SetActive(true);
        customListView.SetActive(false);
      }
    }

    public void OnClickCustomIcon(UnitCustomMasterVO vo)
    {
      this.customVO = vo;
      scene.cri.Play((int)Jalriren.Cri.CriConsts.SeSystem.Select);
      scene.canSwipe = false;
      // An entry that is shown but not yet owned leads to the confirm dialog with currency and
      // assets. Every other combination, such as an entry already owned, only shows its
      // conditions.
      if (this.customVO.show_custom && !this.customVO.has_custom)
      {
        confirmDialog.Show(vo, currency, assets);
      }
      else
      {
        conditionDialog.Show(vo, assets);
      }
    }

    public void StartCustomIconsAnimation()
    {
      customListView.StartIconsAnimation();
    }

    private void OnClickCustomButton()
    {
      scene.cri.Play((int)Jalriren.Cri.CriConsts.SeSystem.Decide);

      scene.canSwipe = false;

      App.layer.modal.OpenYesNoWindow("確認", "素材を消費して特訓を行います。\nよろしいですか？", w => {
        confirmDialog.Hide();
        w.Close();

        // The loading display and blank modal stay up through the request and any asset load,
        // until AfterCustomProc hides them.
        App.layer.modal.ShowLoading(1.4f);
        App.layer.modal.ShowBlankModal();
        App.proxy.unit.Custom(unit.id, customVO.code)
          .Done(resVO => {
            // Avatar and Hassyo customs go through LoadCustomAsset so the returned illustration is
            // loaded before AfterCustomProc refreshes the views. Other types refresh at once.
            if (customVO.custom_type == CustomType.Avatar || customVO.custom_type == CustomType.Hassyo)
            {
              StartCoroutine(LoadCustomAsset(resVO));
            }
            else
            {
              AfterCustomProc(resVO);
            }
          })
          .Catch(BaseScene.ShowError);
      }, w => {
        w.Close();
      });
    }

    private IEnumerator LoadCustomAsset(UnitShowCustomResVO vo)
    {
      var illustrationPaths = new List<string>() { vo.unit.illustration_path };
      // Waits for the response's illustration to load before refreshing the scene's unit data and
      // clearing the cached evolve and compose responses.
      yield return scene.sceneAssets.LoadAsync(illustrationPaths, typeof(GameObject));

      scene.UpdateAllUnitVOs();

      //***** キャッシュの更新
      App.core.unitShowEvolveResVOs = null;
      App.core.unitShowComposeResVOs = null;

      AfterCustomProc(vo);
    }

    private void AfterCustomProc(UnitShowCustomResVO vo)
    {
      // customVO is still the entry confirmed in OnClickCustomButton, so the message names it.
      // unit, list rows, currency and item counts are all replaced from the response before the
      // overlays shown earlier are hidden.
      App.layer.modal.ShowNoticeMessage("特訓「" + customVO.name + "」を完了しました。");
      unit = vo.unit;
      scene.UpdateSelectUnitVO(unit);
      scene.UpdateLeftContentUnitVO(unit);
      customListView.UpdateAll(vo.max_row, vo.customs);
      currency = vo.currency;
      currencyView.Init(currency);
      currencyView.Show();
      confirmDialog.UpdateItemList(vo.items);
      App.layer.modal.HideLoading();
      App.layer.modal.HideBlankModal();
    }
  }
}
