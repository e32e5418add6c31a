/*
 * Drives a page header with a title, a description and a back button. An optional child image
 * named HeaderBg is looked up by name on each call and skipped if absent.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Scenes
{
  public class SceneHeaderView : Core.BaseScript
  {
    [SerializeField] Button backButton;
    [SerializeField] Text pageTitle;
    [SerializeField] Text pageDescription;

    public void Show(string title, string description, UnityEngine.Events.UnityAction onClick)
    {
      SetPageTitle(title);
      SetPageDescription(description);
      SetBackButtonCallback(onClick);
      SetActive(true);
      // Show always re-enables HeaderBg, so HideHeaderBg must be called after Show to keep it
      // hidden.
      var bg = this.FindDeep<Image>("HeaderBg");
      if (bg != null)
      {
        bg.SetActive(true);
      }
    }

    public void ShowHeaderBg()
    {
      var bg = this.FindDeep<Image>("HeaderBg");
      if (bg != null)
      {
        bg.SetActive(true);
      }
    }

    public void Hide()
    {
      SetActive(false);
    }

    public void HideHeaderBg()
    {
      var bg = this.FindDeep<Image>("HeaderBg");
      if (bg != null)
      {
        bg.SetActive(false);
      }
    }

    public void SetPageTitle(string title)
    {
      pageTitle.text = title;
      pageTitle.SetActive(true);
    }

    public void SetPageDescription(string description)
    {
      pageDescription.text = description;
      pageDescription.SetActive(true);
    }

    /// <summary>
    /// Show does not reset this color, so it carries over to later descriptions.
    /// </summary>
    public void SetPageDescriptionColor(Color color)
    {
      pageDescription.color = color;
    }

    public void SetBackButtonCallback(UnityEngine.Events.UnityAction onClick)
    {
      backButton.SetListener(onClick);
    }
  }
}
