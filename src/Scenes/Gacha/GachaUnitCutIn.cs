/*
 * Holds the parts shared by unit cut-ins. It loads a unit illustration prefab, reads its sprite,
 * offset and scale, copies them to the character and its shadow, then destroys the temporary copy.
 * It also sets the name sprite, swaps in a background for the rarity and lights the rarity icons.
 * Subclasses call these setters from their own Init.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using Shared;
using Core.VO;

namespace Scenes.Gacha {
  [RequireComponent(typeof(CutInEffectPlayer))]
  public class GachaUnitCutIn : BaseScript {
    [SerializeField]
    GameObject _characterOffsetGO;
    [SerializeField]
    SpriteRenderer _character;
    [SerializeField]
    SpriteRenderer _characterShadow;
    [SerializeField]
    SpriteRenderer _characterName;
    [SerializeField]
    List<GameObject> _rarityIcons;
    [SerializeField]
    GameObject _bgRoot;
    [SerializeField]
    List<GameObject> _bgPrefabs;

    CutInEffectPlayer _effectPlayer;

    public CutInEffectPlayer effectPlayer {
      get {
        if (_effectPlayer == null) {
          _effectPlayer = GetComponent<CutInEffectPlayer>();
        }
        return _effectPlayer;
      }
    }

    protected void SetCharacterSprite(Sprite sprite, Vector2 offset, Vector2 scale) {
      _character.sprite = sprite;
      _characterShadow.sprite = sprite;
      // The offset is raised by 0.8 on y before use, so an offset of (0, 1) ends up at (0, 1.8).
      offset.y += 0.8f;
      _characterOffsetGO.transform.localPosition = offset;
      _characterOffsetGO.transform.localScale = scale;
    }

    protected void SetCharacterSprite(SceneAssets sceneAssets, int avatarCode) {
      var go = sceneAssets.Find<GameObject>(UnitVO.IllustrationPath(avatarCode));
      var goObj = Instantiate(go);
      var illustInfo = goObj.AddComponent<IllustrationView>().Init()
        .ShowFace(IllustrationView.FaceType.None).GetInfo();
      SetCharacterSprite(illustInfo.sprite, illustInfo.offset, illustInfo.scale);
      // The instantiated copy is needed only to read the info and is destroyed right away; the
      // sprite stays assigned.
      Destroy(goObj);
    }

    protected Sprite GetCharacterName(SceneAssets sceneAssets, int code) {
      return sceneAssets.Find<Sprite>(UnitVO.SummonNamePath(code));
    }

    protected void SetCharacterName(SceneAssets sceneAssets, int code) {
      _characterName.sprite = GetCharacterName(sceneAssets, code);
    }

    protected void SetBg(RarityType rarityType) {
      // Old background children are cleared first so that only one background remains after
      // repeated calls.
      _bgRoot.RemoveAll();
      _bgRoot.AddPrefab(_bgPrefabs[(int)rarityType]);
    }

    protected void SetRarityIcons(RarityType rarityType) {
      var type = (int)rarityType;
      for (int i = 0; i < _rarityIcons.Count; i++) {
        // A rarity value of 3 turns on the first three icons and turns off the rest.
        bool active = i < type;
        _rarityIcons[i].SetActive(active);
      }
    }
  }
}
