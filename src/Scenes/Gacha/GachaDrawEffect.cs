/*
 * Plays the draw animation for a gacha result. One card per result is spawned under a fixed slot,
 * shown, and driven by the cut-in player's states as the player taps next. A tap in Draw moves to
 * Loop. A tap in Loop either opens the single card and finishes once its animation ends, or
 * finishes at once when there are several cards. Init must run before Show, and callers wait on
 * Wait until the player's finish callback sets the flag.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;
using System.Linq;

namespace Scenes.Gacha {
  [RequireComponent(typeof(CutInEffectPlayer))]
  public class GachaDrawEffect : BaseScript {
    [SerializeField]
    List<GameObject> _cardParents;
    [SerializeField]
    GameObject _unitCardPrefab;
    [SerializeField]
    List<GameObject> _otherCardPrefabs;

    CutInEffectPlayer _effectPlayer;
    List<GachaResultCard> _cards;
    /// <summary>
    /// Set only by the player's finish callback; Show resets it so Wait blocks again.
    /// </summary>
    bool _finished = false;
    Button _nextButton;
    System.Action<bool> _onClickJingle;

    public CutInEffectPlayer effectPlayer {
      get {
        if (_effectPlayer == null) {
          _effectPlayer = GetComponent<CutInEffectPlayer>();
        }
        return _effectPlayer;
      }
    }

    public void Init(List<GachaResultVO> vos, System.Action<bool> onClickJingle) {
      _cards = CreateCards(vos);
      _onClickJingle = onClickJingle;
    }

    public void Show(Button nextButton) {
      _finished = false;
      _nextButton = nextButton;
      _cards.Each(card => card.Show());
      effectPlayer.Play(OnFinishEffect);
      effectPlayer.SetNextButton(nextButton, Next);
    }

    /// <summary>
    /// Every tap reports false to the jingle callback; opening a single card adds a second call
    /// with true.
    /// </summary>
    void Next() {
      // sound
      _onClickJingle.Invoke(false);
      if (effectPlayer.IsCurrentState("Draw")) {
        effectPlayer.SetState("Loop");
        if (IsSingle()) {
          _cards.Each(card => card.SetState("Loop"));
        }
      } else if (effectPlayer.IsCurrentState("Loop")) {
        if (IsSingle()) {
          // sound
          _onClickJingle.Invoke(true);
          _cards[0].SetState("Open");
          // Finishing waits until the card's open animation has ended, and the next button is
          // handed over as the finish button in the meantime.
          StartCoroutine(FinishAfterCardAnimation());
          effectPlayer.SetFinishButton(_nextButton);
        } else {
          effectPlayer.Finish();
        }
      }
    }

    IEnumerator FinishAfterCardAnimation() {
      foreach (var card in _cards) {
        yield return card.Wait();
      }
      effectPlayer.Finish();
    }

    void OnFinishEffect() {
      _finished = true;
    }

    public IEnumerator Wait() {
      yield return new WaitUntil(() => _finished);
    }

    List<GachaResultCard> CreateCards(List<GachaResultVO> vos) {
      var cards = new List<GachaResultCard>();
      for (int i = 0; i < vos.Count; i++) {
        // Results beyond the number of slots get no card: with 12 results and 10 slots, only the
        // first 10 show.
        if (i == _cardParents.Count) break;
        GameObject parent = _cardParents[i];
        GachaResultVO vo = vos[i];
        cards.Add(CreateCard(vo.GetRewardForView(), parent));
      }
      return cards;
    }

    GachaResultCard CreateCard(RewardVO vo, GameObject parent) {
      var card = parent.AddPrefab<GachaResultCard>(GetCardPrefab(vo));
      card.Init();
      return card;
    }

    GameObject GetCardPrefab(RewardVO vo) {
      if (vo.content_type == RewardType.Unit || vo.IsUnitPiece()) {
        return _unitCardPrefab;
      }
      // Non-unit rewards pick their prefab by rarity value, so the list needs one entry per rarity
      // value used.
      return _otherCardPrefabs[(int)vo.rarity_type];
    }

    bool IsSingle() {
      return _cards.Count == 1;
    }
  }
}
