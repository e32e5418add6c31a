/*
 * Presents each gacha result in turn after the draw. For every result it spawns one matching intro
 * or cut-in, plays a jingle, passes the next button to its player and waits for the player to
 * finish before destroying it and moving on. The checks run in this order: unit piece, new unit,
 * evolved unit, and otherwise a generic intro picked by rarity. Show stores the button, the assets
 * and the scene that these helpers read.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;
using Core.VO;
using Shared;
using UnityEngine.UI;

namespace Scenes.Gacha {
  public class GachaRewardIntroducer : BaseScript {
    [SerializeField]
    GameObject _newUnitCutInPrefab;
    [SerializeField]
    GameObject _evolveUnitCutInPrefab;
    [SerializeField]
    GameObject _unitPieceIntroPrefab;
    [SerializeField]
    List<GameObject> _otherIntroPrefabs;

    SceneAssets _sceneAssets;
    GachaScene _scene;
    Button _nextButton;

    public IEnumerator Show(
        List<GachaResultVO> vos
        , Button nextButton
        , SceneAssets sceneAssets
        , GachaScene scene) {
      _nextButton = nextButton;
      _sceneAssets = sceneAssets;
      _scene = scene;
      // Results play strictly one after another, because each Introduce waits for its own player.
      foreach (var vo in vos) {
        yield return Introduce(vo);
      }
    }

    IEnumerator Introduce(GachaResultVO vo) {
      var effectPlayer = CreateEffectPlayer(vo);
      if (effectPlayer != null) {
        PlayJingle(vo);
        effectPlayer.Play(_nextButton);
        yield return effectPlayer.Wait();
        // The same next button is passed to every cut-in, so ResetButtons runs before each one is
        // destroyed.
        effectPlayer.ResetButtons();
        Destroy(effectPlayer.gameObject);
      }
    }

    CutInEffectPlayer CreateEffectPlayer(GachaResultVO vo) {
      var reward = vo.GetRewardForView();
      // The piece check comes first, so a unit piece gets its own intro even if the result is also
      // new or evolved.
      if (reward.IsUnitPiece()) {
        var intro = AddPrefab<GachaRewardIntroduction>(_unitPieceIntroPrefab);
        intro.Init(reward, _sceneAssets);
        return intro.effectPlayer;

      } else if (vo.IsNewUnit()) {
        var cutIn = AddPrefab<NewUnitCutIn>(_newUnitCutInPrefab);
        cutIn.Init(reward.code, reward.avatar_code, reward.rarity_type
            , _sceneAssets);
        return cutIn.effectPlayer;

      } else if (vo.HasUnitEvolved()) {
        var cutIn = AddPrefab<EvolveUnitCutIn>(_evolveUnitCutInPrefab);
        cutIn.Init(reward.code, reward.avatar_code
            , vo.before_rarity_type, vo.after_rarity_type
            , _sceneAssets);
        cutIn.SetLevel(vo.before_max_level, vo.after_max_level);
        return cutIn.effectPlayer;
      } else {
        var intro = AddPrefab<GachaRewardIntroduction>(
            GetOtherIntroductionPrefab(reward));
        intro.Init(reward, _sceneAssets);
        return intro.effectPlayer;
      }
    }

    void PlayJingle(GachaResultVO vo) {
      var reward = vo.GetRewardForView();
      if (_scene.jingle.IsPlaying) _scene.jingle.Stop();
      switch (reward.content_type) {
        case RewardType.Unit:
          // Unit jingles rise by rarity tier: Normal or Common, then Rare, then SRare or SSRare. A
          // unit of any other rarity plays nothing after the stop above, and every non-unit
          // content type takes the default.
          if (reward.rarity_type == RarityType.Normal || reward.rarity_type == RarityType.Common) {
            Debug.Log("Jingle: Summon01");
            _scene.jingle.Play(Jalriren.Cri.CriConsts.Jingle.Summon01);
          } else if (reward.rarity_type == RarityType.Rare) {
            Debug.Log("Jingle: Summon02");
            _scene.jingle.Play(Jalriren.Cri.CriConsts.Jingle.Summon02);
          } else if (reward.rarity_type == RarityType.SRare || reward.rarity_type == RarityType.SSRare) {
            Debug.Log("Jingle: Summon03");
            _scene.jingle.Play(Jalriren.Cri.CriConsts.Jingle.Summon03);
          }
          break;
        default:
          _scene.jingle.Play(Jalriren.Cri.CriConsts.Jingle.SummonAppear);
          break;
      }
    }

    GameObject GetOtherIntroductionPrefab(RewardVO vo) {
      return _otherIntroPrefabs[(int)vo.rarity_type];
    }

    public void OnSkip() {
      RemoveAll();
    }
  }
}
