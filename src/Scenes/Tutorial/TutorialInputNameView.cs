/*
 * Name-entry panel for the tutorial. Init limits input to 8 characters, sets a click or tap hint
 * depending on the platform, and binds the decide button to pass the raw field text to the caller,
 * which does the validation. Show empties the field each time it opens.
 */
using Core;
using Core.VO;
using Shared;
using AssetBundles;
using UnityEngine;
using UnityEngine.UI;
using System;

namespace Scenes.Tutorial
{
  public class TutorialInputNameView : BaseScript
  {
    [SerializeField] private WebGLNativeInputField textField;
    [SerializeField] private Text placeHolder;
    [SerializeField] private Button decideButton;

    private Action<string> onClick;

    public TutorialInputNameView() : base()
    {
    }

    public void Init(Action<string> onClick)
    {
      textField.maxLength = 8;
      this.onClick = onClick;
      placeHolder.text = Application.platform == RuntimePlatform.WebGLPlayer ? "クリックして入力" : "タップして入力";
      decideButton.SetListener(OnClick);
    }

    public void Show()
    {
      textField.text = string.Empty;
      SetActive(true);
    }

    public void Hide()
    {
      SetActive(false);
    }

    private void OnClick()
    {
      onClick.Invoke(textField.text);
    }
  }
}
