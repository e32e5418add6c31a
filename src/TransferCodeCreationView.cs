/*
 * Takes a password twice to issue a transfer code. Init wires the buttons and the input listeners,
 * and every edit re-runs validation to enable or disable the decide button. A successful request
 * shows the issued code and offers to copy it to the clipboard.
 */
using System;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;
using Scenes;
using UniRx;
using Shared.Modal;

public class TransferCodeCreationView : Core.BaseScript
{
  [SerializeField] private Button _decideButton;
  [SerializeField] private Button _closeButton;
  [SerializeField] private WebGLNativeInputField _passwordInputField;
  [SerializeField] private WebGLNativeInputField _passwordConfirmInputField;
  [SerializeField] private Text _mainText;

  /// <summary>
  /// Chooses the wording: link-code text when true, transfer-code text when false.
  /// </summary>
  private bool _link;

  public void Init(bool link, Action onCloseClick)
  {
    _link = link;
    _closeButton.SetListener(() =>
    {
      onCloseClick();
    });
    _decideButton.SetListener(OnDecideClick);
    _passwordInputField.onValueChanged.AddListener(OnValueChanged);
    _passwordConfirmInputField.onValueChanged.AddListener(OnValueChanged);
    // Evaluated once here so the button starts in the right state for whatever the fields already
    // hold.
    _decideButton.SetInteractable(IsInputValueValid());
    _mainText.text = "パスワードを4文字以上で入力して下さい";
    // The platform warning line is added only when not linking; the closing line is always added.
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
    _passwordConfirmInputField.onValueChanged.RemoveAllListeners();
  }

  // 入力値が変更された時
  void OnValueChanged(string a)
  {
    _decideButton.SetInteractable(IsInputValueValid());
  }

  // 入力値が有効か
  bool IsInputValueValid()
  {
    // Needs at least four characters and an exact match: "abc" fails, while "abcd" entered twice
    // passes.
    if (_passwordInputField.text.Length < 4)
    {
      return false;
    }
    if (_passwordInputField.text != _passwordConfirmInputField.text)
    {
      return false;
    }
    return true;
  }

  // 決定ボタンを押した時
  void OnDecideClick()
  {
    var password = _passwordInputField.text;
    var confirmPassword = _passwordConfirmInputField.text;

    Core.App.layer.modal.ShowLoading();

    Core.App.proxy.user.CreateTransferCode(password, confirmPassword).Done((vo) =>
    {
      Core.App.layer.modal.HideLoading();

      var title = (_link ? "連携" : "引き継ぎ") + "コードを発行しました";
      var message = $"{vo.transfer_code}\n\nコードをクリップボードにコピーしますか？";
      Core.App.layer.modal.OpenYesNoWindow(title, message, (window) =>
      {
        // Yes copies the code before closing the window; No only closes it.
        UniClipboard.SetText(vo.transfer_code);
        window.Close(null);
      }, (window) =>
      {
        window.Close(null);
      });
    }).Catch(BaseScene.ShowError);
  }
}
