/*
 * Shows or hides the whole background layer, and sets the texture of the child RawImage named
 * "Background".
 */
using Core;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
  public class BackgroundLayer : BaseScript
  {
    public void Show()
    {
      gameObject.SetActive(true);
    }

    public void Hide()
    {
      gameObject.SetActive(false);
    }

    public void SetBackground(Texture2D tex)
    {
      // The RawImage is looked up again on every call rather than cached.
      var rawImage = FindDeep<RawImage>("Background");
      if (rawImage == null)
      {
        Debug.unityLogger.LogError("BackgroundLayer.SetBackground", "not found rawImage");
      }
      rawImage.texture = tex;
    }
  }
}
