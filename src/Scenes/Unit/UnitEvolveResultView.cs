/*
 * Result screen after an evolution: it shows the before unit's illustration and name, the after
 * unit's comment and both max levels. Init stores the close callback and hides the screen.
 * SetUnitParams fills it and binds the backdrop and back buttons, and Show reveals it. Either
 * button runs the callback and then hides the screen.
 */
using System.Collections.Generic;
using Core.VO;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitEvolveResultView : Core.BaseScript
  {
    [SerializeField]
    private Button modalButton;

    [SerializeField]
    private GameObject unitBodyPrefabBase;

    [SerializeField]
    private Text talk;

    [SerializeField]
    private GameObject evlove;

    [SerializeField]
    private Text unitName;

    [SerializeField]
    private List<Image> evolveBlanks;

    [SerializeField]
    private Text fromLevel;

    [SerializeField]
    private Text toLevel;

    [SerializeField]
    private Button backButton;

    private UnitVO beforeUnitVO;
    private UnitVO afetrUnitVO;
    private UnityAction onClick;

    public UnitEvolveResultView()
    {
    }

    public void Init(UnityAction onClick)
    {
      this.onClick = onClick;
      // Because Init hides the screen, it stays off until Show is called.
      Hide();
    }

    public void SetUnitParams(UnitVO beforeUnitVO, UnitVO afterUnitVO, GameObject beforePrefab, GameObject afterPrefab = null)
    {
      ShowPrefab(beforePrefab, afterPrefab);
      ShowTalk(afterUnitVO.comment);
      ShowUnitName(beforeUnitVO.name);
      // Levels come from max_level of the two VOs; a unit going from 50 to 70 shows 50 and 70 as
      // plain text.
      ShowMaxLevels(beforeUnitVO.max_level, afterUnitVO.max_level);
      modalButton.SetListener(OnClick);
      backButton.SetListener(OnClick);
    }

    public void Show()
    {
      gameObject.SetActive(true);
    }

    private void Hide()
    {
      gameObject.SetActive(false);
    }

    private void ShowPrefab(GameObject beforePrefab, GameObject afterPrefab)
    {
      // The before illustration is added under unitBodyPrefabBase through the AddPrefab extension.
      unitBodyPrefabBase.AddPrefab(beforePrefab);
    }

    private void ShowTalk(string text)
    {
      talk.text = text;
    }

    private void ShowUnitName(string name)
    {
      unitName.text = name;
    }

    private void ShowMaxLevels(int beforeMaxLevel, int afterMaxLevel)
    {
      fromLevel.text = beforeMaxLevel.ToString();
      toLevel.text = afterMaxLevel.ToString();
    }

    private void OnClick()
    {
      // The callback runs before Hide, so it sees the screen still active.
      onClick();
      Hide();
    }
  }
}
