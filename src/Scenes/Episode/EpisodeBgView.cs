/*
 * One episode background: a container holding an instantiated background prefab, shown or hidden
 * as a whole.
 */
using Core;
using UnityEngine;

namespace Scenes.Episode
{
  public class EpisodeBgView : BaseScript
  {
    #region serialize fields

    [SerializeField] GameObject bgBase;    // シーンの最背景

    #endregion // serialize fields

    public void Init(string bgPath, SceneAssets assets)
    {
      // The background stage finds this view by this name.
      name = bgPath;
      bgBase.AddPrefab(assets.Find<GameObject>(bgPath));
    }

    /// <summary>
    /// 背景を表示する(アニメーション無し)
    /// </summary>
    public void ShowImmediately()
    {
      Activate();
    }

    /// <summary>
    /// 背景を表示する
    /// </summary>
    public void Activate()
    {
      SetActive(true);
    }

    /// <summary>
    /// 背景を隠す
    /// </summary>
    public void Deactivate()
    {
      SetActive(false);
    }
  }
}
