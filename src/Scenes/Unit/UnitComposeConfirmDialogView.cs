/*
 * Confirmation dialog for feeding an item to a unit. Show reads the item currently selected in the
 * linked items view and displays it with the unit's level before and after. The compose button
 * hides the dialog and then runs the callback passed to Init, while the backdrop and cancel
 * buttons only hide it. UpdateUnitVO changes which unit the next Show uses.
 */
using Jalriren;
using Core;
using Core.VO;
using Scenes.Item;
using Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitComposeConfirmDialogView : BaseScript
  {
    [SerializeField] private Button modalButton;
    [SerializeField] private ItemCellView itemCellView;
    [SerializeField] private UnitComposeItemsView itemsView;
    [SerializeField] private Text itemName;
    [SerializeField] private Number itemNum = null;
    [SerializeField] private Number fromLevel = null;
    [SerializeField] private Number fromMaxLevel = null;
    [SerializeField] private Number toLevel = null;
    [SerializeField] private Number toMaxLevel = null;
    [SerializeField] private Button cancelButton;
    [SerializeField] private Button composeButton;

    private UnitVO unitVO;

    public UnitComposeConfirmDialogView() : base()
    {
    }

    /// <summary>
    /// Not stored here; it is read from the items view on each use, so Show uses the latest
    /// selection. Show requires an item to be selected there.
    /// </summary>
    private ItemVO itemVO => itemsView.selectedItemVO;

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="unit">対象のunit</param>
    /// <param name="onFinishClickCompose">合成ボタン押下後の処理</param>
    public void Init(UnitVO unit, UnityEngine.Events.UnityAction onFinishClickCompose)
    {
      this.unitVO = unit;
      composeButton.SetListener(() => OnClickCompose(onFinishClickCompose));
      modalButton.SetListener(Hide);
      cancelButton.SetListener(Hide);
      Hide();
    }

    public void UpdateUnitVO(UnitVO unit)
    {
      this.unitVO = unit;
    }

    public void Show(Sprite faceIcon, int num, int currentLevel)
    {
      itemCellView.SetActive(true);
      itemCellView.SetData(itemVO, faceIcon, false);
      itemName.text = itemVO.name;
      itemNum.SetNum(num, 0x323232FFu, 0);
      fromLevel.SetNum(unitVO.level, 0xFFFFFFFFu, 0);
      fromMaxLevel.SetNum(unitVO.max_level, 0xFFFFFFFFu, 0);
      // The projected level changes colour once it reaches the unit's max level. For example, with
      // a max of 50, a level of 49 keeps the normal colour and 50 switches.
      toLevel.SetNum(currentLevel, currentLevel < unitVO.max_level ? 0xFFFFFFFFu : 0xFFFF80FFu, 0);
      toMaxLevel.SetNum(unitVO.max_level, 0xFFFFFFFFu, 0);
      gameObject.SetActive(true);
    }

    public void Hide()
    {
      gameObject.SetActive(false);
    }

    private void OnClickCompose(UnityEngine.Events.UnityAction onFinishClickCompose)
    {
      Hide();
      onFinishClickCompose();
    }
  }
}
