/*
 * Shows a dialog with the point total taken from a UnitBlessVO, and closes it from either the
 * close button or the full-screen modal button. Show is the only entry point: it activates the
 * object, writes the total, then binds both closing listeners.
 */
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class ShihouDialog : BaseScript
  {
    [SerializeField]
    private Button attackButton;

    [SerializeField]
    private Text attackPoint;

    [SerializeField]
    private Text MaxAttackPoint;

    [SerializeField]
    private Button hpButton;

    [SerializeField]
    private Text hpPoint;

    [SerializeField]
    private Text MaxHpPoint;

    [SerializeField]
    private Button spButton;

    [SerializeField]
    private Text spPoint;

    [SerializeField]
    private Text MaxSpPoint;

    [SerializeField]
    private Button abilityButton;

    [SerializeField]
    private Text abilityPoint;

    [SerializeField]
    private Text MaxAbilityPoint;

    [SerializeField]
    private Text shihouPoint;

    [SerializeField]
    private Button closeButton;

    [SerializeField]
    private Button modal;

    public ShihouDialog()
    {
    }

    /// <summary>
    /// Each call logs the raw json, activates the dialog, sets the total and binds both closing
    /// buttons again. Closing only deactivates the GameObject, so a later Show reuses the same
    /// instance with its fields intact.
    /// </summary>
    public void Show(UnitBlessVO unitBlessVO)
    {
      Debug.Log("JSON:" + unitBlessVO.json);
      gameObject.SetActive(true);
      shihouPoint.text = unitBlessVO.shihou_point.ToString();

      closeButton.SetListener(() => {
        gameObject.SetActive(false);
      });
      modal.SetListener(() => {
        gameObject.SetActive(false);
      });
    }
  }
}
