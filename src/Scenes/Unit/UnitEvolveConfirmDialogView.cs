/*
 * Confirmation dialog for evolving. The evolve button hides the dialog and then runs the callback
 * given to Init, while the cancel and backdrop buttons only hide it.
 */
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitEvolveConfirmDialogView : BaseScript
  {
    [SerializeField]
    private Button modalButton;

    [SerializeField]
    private Button cancelButton;

    [SerializeField]
    private Button evolveButton;

    public UnitEvolveConfirmDialogView()
    {
    }

    public void Init(UnityAction onFinishClickEvolve)
    {
      evolveButton.SetListener(() => { OnClickEvolve(onFinishClickEvolve); });
      modalButton.SetListener(Hide);
      cancelButton.SetListener(Hide);
    }

    public void Show()
    {
      this.gameObject.SetActive(true);
    }

    public void Hide()
    {
      this.gameObject.SetActive(false);
    }

    private void OnClickEvolve(UnityAction onFinishClickEvolve)
    {
      // Hiding comes first, so the dialog is already closed when the callback starts its work.
      Hide();
      onFinishClickEvolve();
    }
  }
}
