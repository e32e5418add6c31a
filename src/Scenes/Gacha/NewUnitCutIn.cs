/*
 * Sets up a new-unit cut-in through the base class: illustration, name, rarity background and a
 * matching number of rarity icons.
 */
using Core;

namespace Scenes.Gacha {
  public class NewUnitCutIn : GachaUnitCutIn {
    public void Init(
        int code,
        int avatarCode,
        RarityType rarityType,
        SceneAssets sceneAssets) {
      SetCharacterSprite(sceneAssets, avatarCode);
      SetCharacterName(sceneAssets, code);
      SetBg(rarityType);
      SetRarityIcons(rarityType);
    }
  }
}
