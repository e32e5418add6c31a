/*
 * Shows one stamp sprite and runs the caller's callback, wrapped in a lambda, when the cell's
 * button is clicked.
 */
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Scenes;

namespace Core
{
  public class StampCell : BaseScript
  {
    [SerializeField] Image stampIcon;
    [SerializeField] Button button;

    public void Init(Sprite stampIcon, System.Action onClickCell)
    {
      this.stampIcon.sprite = stampIcon;
      this.button.SetListener(() =>
      {
        onClickCell();
      });
    }
  }
}
