/*
 * Confirmation panel for tutorial name entry. Show fills in the typed name and the chosen title's
 * icon, and the decide button passes the name and the title code back through the callback given
 * to Init. Init must run before Show, because Show looks up the icon in the scene assets that Init
 * stores.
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
  public class TutorialInputNameConfirmView : BaseScript
  {
    [SerializeField] private Text inputName;
    [SerializeField] private Image selectedTitle;
    [SerializeField] private Button cancelButton;
    [SerializeField] private Button decideButton;

    private TitleVO _titleVO;
    private Action<string, int> onClick;
    private SceneAssets _assets;

    public TutorialInputNameConfirmView() : base()
    {
    }

    public void Init(Action<string, int> onClick, SceneAssets assets)
    {
      this.onClick = onClick;
      _assets = assets;

      cancelButton.SetListener(Hide);
      decideButton.SetListener(OnClick);
    }

    public void Show(string inputName, TitleVO titleVO)
    {
      this.inputName.text = inputName;
      this._titleVO = titleVO;
      selectedTitle.sprite = _assets.Find<Sprite>(titleVO.icon_path);

      SetActive(true);
    }

    public void Hide()
    {
      SetActive(false);
      inputName.text = string.Empty;
    }

    public void OnClick()
    {
      onClick(inputName.text, _titleVO.code);
    }
  }
}
