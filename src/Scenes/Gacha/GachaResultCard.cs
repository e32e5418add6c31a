/*
 * Holds a result card that Init hides, Show reveals, SetState animates by state name and Wait
 * follows to its end.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Core;
using Core.VO;
using Shared;

namespace Scenes.Gacha {
  public class GachaResultCard : BaseScript {
    [SerializeField]
    Animator _animator;

    public void Init() {
      SetActive(false);
    }

    public void Show() {
      SetActive(true);
    }

    public void SetState(string stateName) {
      _animator.Play(stateName);
    }

    public IEnumerator Wait() {
      // One frame passes first so that the state just set by Play is the one being waited on.
      yield return null;
      yield return new WaitForAnimation(_animator);
    }
  }
}
