/*
 * Opens the item list scene: Load fetches the player's items, LoadWithVO replaces all scenes with
 * the Item scene, and its coroutine loads each distinct item icon sprite from the bundle before
 * Init builds the screen. Init hooks up the list, the status panel and two tabs that filter the
 * items into consumables or materials. It creates one sound source and fades in with a title whose
 * back action returns home. Clicking an item plays a sound and shows its details in the status
 * panel.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Scenes.Home;
using Jalriren.Cri;

namespace Scenes.Item
{
  public class ItemScene : BaseScene
  {
    [SerializeField] ItemListView itemList;
    [SerializeField] ItemStatusView statusView;
    [SerializeField] Toggle consumeToggle;
    [SerializeField] Toggle materialToggle;

    const string PageTitle = "アイテム一覧";
    const string PageDescription = "";

    List<ItemVO> itemVOs = null;

    public CriAtomSource criSource { get; private set; }

    // 画面の初期化
    public static void Load()
    {
      App.layer.modal.ShowLoading();
      // Any request error goes to the shared error display instead of loading the scene.
      App.proxy.item.GetItems().Done(LoadWithVO).Catch(BaseScene.ShowError);
    }

    // 画面の初期化
    public static void LoadWithVO(ItemResVO vo)
    {
      BaseScene.LoadScene("Item", baseScene =>
      {
        var scene = baseScene as ItemScene;
        scene.LoadAssets(vo);
      }, SceneMode.RemoveAllScenes);
    }

    public void LoadAssets(ItemResVO vo)
    {
      StartCoroutine(LoadAssetsInternal(vo));
    }

    IEnumerator LoadAssetsInternal(ItemResVO vo)
    {
      // Distinct removes repeated paths so items sharing an icon load the sprite once; for
      // example, icons a, b, a load as a and b.
      var paths = vo.items.Select(itemVO => itemVO.icon_path).Distinct().ToList();
      yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.item_icon, paths, typeof(Sprite));
      Init(vo);
    }

    public void Init(ItemResVO vo)
    {
      SetCommonCamera();

      itemVOs = vo.items;

      // consumeToggle.isOn が false から true になった時に呼ばれる関数に指定
      // バトルから戻ってきた時にこの画面が更新されないので、OnClickConsumeToggle で毎回更新処理(UpdateItemList)を呼ぶ
      itemList.Init(sceneAssets, OnListItemClick);
      statusView.Hide();
      consumeToggle.SetListener(OnClickConsumeToggle);
      materialToggle.SetListener(OnClickMaterialToggle);
      // The sound source is added only once, so a second Init on the same scene reuses it.
      if (criSource == null)
      {
        criSource = gameObject.AddComponent<CriAtomSource>();
        criSource.cueSheet = "se_system";
        criSource.playOnStart = false;
        criSource.loop = false;
      }

      consumeToggle.isOn = true;
      StartCoroutine(FadeIn());
    }

    public override IEnumerator FadeIn()
    {
      App.layer.menu.ShowMenuButton();
      ShowTitle(PageTitle, PageDescription, () => { HomeScene.Load(); });
      yield return fader.FadeIn();
    }

    public override IEnumerator FadeOut()
    {
      HideTitle();
      yield return fader.FadeOut(true);
    }

    public override void Dispose()
    {
      itemVOs = null;
    }

    void OnClickConsumeToggle(bool isOn)
    {
      // Switch-off events are ignored, so only the tab being switched on rebuilds the list.
      if (isOn)
      {
        ChangeToggleColor();
        itemList.SetItemVOs(itemVOs.Where(vo => vo.IsConsumeType()).ToList());
        itemList.UpdateList();
      }
    }

    void OnClickMaterialToggle(bool isOn)
    {
      if (isOn)
      {
        ChangeToggleColor();
        itemList.SetItemVOs(itemVOs.Where(vo => vo.IsMaterialType()).ToList());
        itemList.UpdateList();
      }
    }

    void ChangeToggleColor()
    {
      consumeToggle.SetToggleLabelColor();
      materialToggle.SetToggleLabelColor();
    }

    void OnListItemClick(ItemVO vo)
    {
      criSource.Play(2);
      statusView.SetData(vo, sceneAssets.Find<Sprite>(vo.icon_path), this);
      statusView.Show();
    }
  }
}
