/*
 * Shows a reward's name and description in a popup. Init leaves the content active but fully
 * transparent. Show plays the show animation and reveals the content, while Hide waits for the
 * hide animation to end before deactivating the content.
 */
namespace Scenes.Home
{

using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;

public class RewardDescription : BaseScript {
  [SerializeField] private Animator _animator;
  [SerializeField] private GameObject _content;
  [SerializeField] private CanvasGroup _contentCanvasGroup;
  [SerializeField] private Text _name;
  [SerializeField] private Text _description;

  public void Init(RewardVO vo) {
    SetData(vo);
    _content.SetActive(true);
    _contentCanvasGroup.alpha = 0;
  }

  public void SetData(RewardVO vo) {
    _name.text = vo.name;
    _description.text = vo.description;
  }

  public void Show() {
    StartCoroutine(ShowInternal());
  }

  public IEnumerator ShowInternal() {
    _animator.Play("Show");
    yield return null;
    // Deactivating and reactivating the content over separate frames, and only then setting alpha
    // to 1, makes it visible after the show animation has started.
    _content.SetActive(false);
    yield return null;
    _content.SetActive(true);
    _contentCanvasGroup.alpha = 1;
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
