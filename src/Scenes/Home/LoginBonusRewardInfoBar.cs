/*
 * Shows a bar naming a received reward. SetData writes the reward name with its count plus a fixed
 * suffix, Show plays the show animation, and Hide waits for the hide animation to end before
 * deactivating the content.
 */
namespace Scenes.Home
{

using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;

public class LoginBonusRewardInfoBar : BaseScript {
  [SerializeField] private Animator _animator;
  [SerializeField] private GameObject _content;
  [SerializeField] private Text _text;

  public void Init() {
    _content.SetActive(false);
  }

  public void SetData(RewardVO vo) {
    _text.text = vo.GetNameWithNum() + " を受け取りました";
  }

  public void Show() {
    _content.SetActive(true);
    _animator.Play("Show");
  }

  public void Hide() {
    StartCoroutine(HideInternal());
  }

  private IEnumerator HideInternal() {
    _animator.Play("Hide");
    yield return null;
    yield return new WaitForAnimation(_animator, 0);
    _content.SetActive(false);
  }
}
}
