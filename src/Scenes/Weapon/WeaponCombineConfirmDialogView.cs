/*
 * Confirmation dialog shown before weapons are combined. It fills its material cells from the
 * material list view and writes warnings about rare or surplus materials. On confirm it hides
 * itself and then invokes the callback given to Init.
 */
using System.Collections.Generic;
using System.Linq;

using Core;
using Core.VO;

using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Weapon {

  public class WeaponCombineConfirmDialogView : BaseScript {

    [SerializeField] private Button modalButton;
    [SerializeField] private WeaponCombineMaterialWeaponListView materialsView;
    [SerializeField] private List<GameObject> materials;
    [SerializeField] private Text notice;
    [SerializeField] private Button cancelButton;
    [SerializeField] private Button combineButton;
    
    private List<WeaponVO> materialWeaponVOs => materialsView.materialWeaponVOs;

    public void Init(UnityAction onFinishClickCombine) {

      combineButton.SetListener(() => OnClickCombine(onFinishClickCombine));
      modalButton.SetListener(Hide);
      cancelButton.SetListener(Hide);
      Hide();
    }

    /// <summary>
    /// icons is indexed in step with the material list, so it needs at least as many entries as
    /// there are materials; cells past the last material are hidden.
    /// </summary>
    public void Show(WeaponVO weapon, List<Sprite> icons) {

      // 素材1枚でも★4以上の武器が含まれるならフラグを立てる
      var containsRare = false;
      for (var i = 0; i < materials.Count; i++) {
        var weaponCellView = materials[i].gameObject.FindDeep<WeaponCellView>("WeaponCell");
        if (i < materialWeaponVOs.Count) {
          weaponCellView.SetActive(true);
          weaponCellView.SetData(materialWeaponVOs[i], icons[i], SortType.None);
          weaponCellView.HideName();
          weaponCellView.HideCanEvolve();
          // 素材1枚でもレアリティが★4以上の武器が含まれるならフラグを立てる
          if (materialWeaponVOs[i].rarity_type > 3) { containsRare = true; }
        }
        else {
          weaponCellView.gameObject.SetActive(false);
        }
      }

      // Reset first so a warning from an earlier Show never lingers; when only the limit warning
      // applies, the text begins with a newline.
      notice.text = string.Empty;
      // フラグが立っている場合レアな武器を含むことに関する注意を表示
      if (containsRare) {
        notice.text = "素材に★4以上が含まれています。";
      }
      // 確認ダイアログにて「武器限界突破上限を超える場合」の注意文を追加
      if (weapon.max_evolve_num < weapon.evolved_num + materialWeaponVOs.Where(vo => vo.code == weapon.code).Count()) {
        notice.text += "\n限界突破上限を超える場合は、レベル強化の素材として消費されます。";
      }
      gameObject.SetActive(true);
    }

    private void Hide() {
      gameObject.SetActive(false);
    }

    private void OnClickCombine(UnityAction onFinishClickCombine) {

      Hide();
      onFinishClickCombine();
    }
  }
}
