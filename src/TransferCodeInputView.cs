/*
 * Takes an issued transfer code and its password and submits them. The link flag lets the same
 * view serve both linking and transfer, and the decide button stays disabled until the inputs are
 * valid.
 */
using System;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes;
using UniRx;

public class TransferCodeInputView : Core.BaseScript
{
  [SerializeField] private Button _decideButton;
  [SerializeField] private Button _closeButton;
  [SerializeField] private WebGLNativeInputField _transferCodeInputField;
  [SerializeField] private WebGLNativeInputField _passwordInputField;
  [SerializeField] private Text _mainText;
  [SerializeField] private Text _transferCodeInputLabel;

  private bool _link;

  public void Init(bool link, Action onCloseClick)
  {
    _link = link;
    // The field label and the completion message both switch wording on the link flag.
    _transferCodeInputLabel.text = (link ? "連携" : "引き継ぎ") + "コード";

    _closeButton.SetListener(() =>
    {
      onCloseClick();
    });
    _decideButton.SetListener(OnDecideClick);
    _passwordInputField.onValueChanged.AddListener(OnValueChanged);
    _transferCodeInputField.onValueChanged.AddListener(OnValueChanged);
    _decideButton.SetInteractable(IsInputValueValid());
    _mainText.text = "発行された引き継ぎコードと\n発行時に入力したパスワードを入力して下さい";
    if (!link)
    {
      _mainText.text += "\n<color=#F13333>異なるプラットフォームへの引き継ぎはできません</color>";
    }
    _mainText.text += "\n<color=#F13333>複数発行しても最新のコードのみ有効となります</color>";
  }

  /// <summary>
  /// Detaches the value-change listeners added in Init.
  /// </summary>
  public override void Dispose()
  {
    _passwordInputField.onValueChanged.RemoveAllListeners();
    _transferCodeInputField.onValueChanged.RemoveAllListeners();
  }

  // 入力値が変更された時
  void OnValueChanged(string a)
  {
    _decideButton.SetInteractable(IsInputValueValid());
  }

  // 入力値が有効か
  bool IsInputValueValid()
  {
    // Valid when the code is non-empty and the password has at least four characters; unlike
    // creation, there is no confirmation field.
    if (_transferCodeInputField.text.Length == 0)
    {
      return false;
    }
    if (_passwordInputField.text.Length < 4)
    {
      return false;
    }
    return true;
  }

  // 決定ボタンを押した時
  void OnDecideClick()
  {
    var transferCode = _transferCodeInputField.text;
    var password = _passwordInputField.text;

    Core.App.layer.modal.ShowLoading();

    // Success hides the loading overlay and reports completion in a modal window; failures go to
    // BaseScene.ShowError.
    Core.App.proxy.user.Transfer(transferCode, password, _link).Done((vo) =>
    {
      Core.App.layer.modal.HideLoading();
      Core.App.layer.modal.OpenErrorWindow("通知", (_link ? "連携" : "引き継ぎ") + "が完了しました");
    }).Catch(BaseScene.ShowError);
  }
}
