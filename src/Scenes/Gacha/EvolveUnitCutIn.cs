/*
 * Fills in a unit-evolution cut-in. The base class sets the illustration, the name, the background
 * for the new rarity and the old rarity's icons. Extra icons then light up for the steps gained,
 * and two text meshes show the max level before and after.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;

namespace Scenes.Gacha {
  public class EvolveUnitCutIn : GachaUnitCutIn {
    [SerializeField]
    List<GameObject> _newRarityIcons;
    [SerializeField]
    TextMesh _beforeMaxLevel;
    [SerializeField]
    TextMesh _afterMaxLevel;

    public void Init(
        int code,
        int avatarCode,
        RarityType beforeRarityType,
        RarityType afterRarityType,
        SceneAssets sceneAssets) {
      SetCharacterSprite(sceneAssets, avatarCode);
      SetCharacterName(sceneAssets, code);
      SetBg(afterRarityType);
      SetRarityIcons(beforeRarityType);
      SetAfterRarityIcons(beforeRarityType, afterRarityType);
    }

    /// <summary>
    /// Rarity values are used as icon counts. With before 2 and after 4, icons 2 and 3 turn on and
    /// all the others turn off, so only the gained steps show.
    /// </summary>
    void SetAfterRarityIcons(RarityType beforeRarityType, RarityType afterRarityType) {
      var before = (int)beforeRarityType;
      var after = (int)afterRarityType;
      for (int i = 0; i < _newRarityIcons.Count; i++) {
        var active = i < after && i >= before;
        _newRarityIcons[i].SetActive(active);
      }
    }

    public void SetLevel(int beforeLevel, int afterLevel) {
      _beforeMaxLevel.text = beforeLevel.ToString();
      _afterMaxLevel.text = afterLevel.ToString();
    }

    public void Hide() {
      gameObject.SetActive(false);
    }
  }
}
