/*
 * Fills a generic reward intro with the reward's name, its icon sprite from the scene assets and
 * one star object chosen by rarity. The required cut-in player is fetched lazily for the
 * introducer to drive.
 */
using System.Collections.Generic;
using UnityEngine;
using Core;
using Shared;
using Core.VO;

namespace Scenes.Gacha {
  [RequireComponent(typeof(CutInEffectPlayer))]
  public class GachaRewardIntroduction : BaseScript {
    [SerializeField]
    TextMesh _rewardName;
    [SerializeField]
    List<GameObject> _starObjects;
    [SerializeField]
    SpriteRenderer _rewardSprite;

    CutInEffectPlayer _effectPlayer;
    SceneAssets _sceneAssets;
    GameObject _pieceIconEffect;

    public CutInEffectPlayer effectPlayer {
      get {
        if (_effectPlayer == null) {
          _effectPlayer = GetComponent<CutInEffectPlayer>();
        }
        return _effectPlayer;
      }
    }

    public void Init(RewardVO vo, SceneAssets sceneAssets) {
      _sceneAssets = sceneAssets;
      _rewardName.text = vo.name;
      // Only the star at the rarity's value is turned on and the others keep their prefab state; a
      // null entry is skipped.
      var star = GetStarGameObject(vo.rarity_type);
      if (star != null) star.SetActive(true);
      SetRewardSprite(vo);
    }

    void SetRewardSprite(RewardVO vo) {
      _rewardSprite.sprite = _sceneAssets.Find<Sprite>(vo.icon_path);
    }

    GameObject GetStarGameObject(RarityType rarityType) {
      return _starObjects[(int)rarityType];
    }
  }
}
