/*
 * Drives the right-hand detail panel for one selected weapon. Init stores the SceneAssets that
 * Show later uses to look up the icon sprite, so Init must come first. Show copies the weapon's
 * icon, name and description into the preview cell and texts. AnimSet switches the preview cell
 * between its Put and Default states.
 */
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Scenes.Weapon;

namespace Scenes.Catalog {
  public class CatalogWeaponDetailView : BaseScript {
    [SerializeField] private WeaponCellView selectWeaponCellView;
    [SerializeField] private Text weaponName;
    [SerializeField] private Text weaponDescription;

    private SceneAssets sceneAssets;

    public void Init (SceneAssets sceneAssets) {
      this.sceneAssets = sceneAssets;
    }
    public void Show(WeaponCellView weaponCellView) {
      var sprite = sceneAssets.Find<Sprite>(weaponCellView.weaponVO.icon_path);
      selectWeaponCellView.SetData(weaponCellView.weaponVO, sprite, SortType.None, -1, null, null, null);
      weaponName.text = weaponCellView.weaponVO.name;
      weaponDescription.text = weaponCellView.weaponVO.description;
    }
    public void AnimSet(bool isDetailState) {
      if(isDetailState) selectWeaponCellView.Put();
      else selectWeaponCellView.Default();
    }
  }
}
