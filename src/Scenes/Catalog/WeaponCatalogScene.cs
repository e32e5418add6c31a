/*
 * Opens the weapon catalog scene. Load shows a loading modal and requests the weapon index. On
 * success, LoadWithInit loads the "WeaponCatalog" scene, loads the icon sprites from an asset
 * bundle, and then calls Init. Init wires the grid, passes the achievement view's
 * ChildrenAnimation to the grid as its callback, fills the achievement view and fades in. The
 * title's back action returns to CatalogScene.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core.VO;
using UnityEngine.Events;
using Core;
using System.Linq;
using AssetBundles;

namespace Scenes.Catalog {

  public class WeaponCatalogScene : BaseScene {
    [SerializeField] private CatalogWeaponsView weaponsView;
    [SerializeField] private CatalogWeaponDetailView weaponDetailView;
    [SerializeField] private CatalogWeaponAchivementView weaponAchivement;
    private List<WeaponVO> catalogWeapons;
    private string pageTitle = "武器図録";
    private string pageDiscription = "これまで集めた武器のを確認できます";

    /// <summary>
    /// Declared with new, so it hides BaseScene.Load; calls through a BaseScene-typed reference do
    /// not reach it.
    /// </summary>
    public static new void Load() {
      App.layer.modal.ShowLoading(1.40f);
      App.proxy.catalog.GetWeaponsIndex()
      .Done(LoadWithInit)
      .Catch(ShowError);
    }

    public static void LoadWithInit (WeaponCatalogVO weaponsVO) {
      Debug.Log("JSON_DATA:"+weaponsVO.json);
      LoadScene("WeaponCatalog", (baseScene) => {
        // The loaded scene's BaseScene is cast to this class; the callback dereferences it without
        // a null check.
        var scene = baseScene as WeaponCatalogScene;
        scene.StartCoroutine(scene.LoadAssetsInternal(weaponsVO, scene.Init));
      });
    }

    private IEnumerator LoadAssetsInternal (WeaponCatalogVO weaponsVO, System.Action<WeaponCatalogVO> onFinish) {
      // Distinct makes a shared icon path load only once; Init runs only after every sprite is
      // loaded, so later Find calls can resolve them.
      var weaponIcons = weaponsVO.weapons.Select(w => w.icon_path).Distinct().ToList();
      yield return sceneAssets.LoadAssetsFromBundle(Paths.weapon_icon, weaponIcons, typeof(Sprite));
      onFinish(weaponsVO);
    }

    public void Init(WeaponCatalogVO weaponsVO) {
      SetCommonCamera();
      catalogWeapons = weaponsVO.weapons;
      weaponsView.Init(catalogWeapons, sceneAssets, weaponAchivement.ChildrenAnimation);
      weaponAchivement.Init(weaponsVO);
      StartCoroutine(FadeIn());
    }

    public override IEnumerator FadeIn() {
      ShowTitle(pageTitle, pageDiscription, () => CatalogScene.Load());
      yield return fader.FadeIn();
    }

    public override IEnumerator FadeOut() {
      HideTitle();
      yield return fader.FadeOut(true);
    }

  }
}
