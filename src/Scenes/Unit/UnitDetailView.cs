/*
 * Initialises the status, ability and episode panels for one unit. On the first visit to the Unit
 * scene, the three Init calls are placed inside the callback given to ShowHelpView, so they run
 * only when the help view invokes it. Otherwise they run at once, in the same order.
 */
using System;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Unit
{
  public class UnitDetailView : BaseScript
  {
    // ***** Serialize Fields
    [SerializeField]
    private UnitDetailStatusView statusView;

    [SerializeField]
    private UnitDetailAbilityView abilityView;

    [SerializeField]
    private UnitEpisodeView episodeView;

    public UnitDetailView()
    {
    }

    public void Init(UnitVO unitVO, Action<int> onClickEpisode)
    {
      if (!App.core.player.HasVisited(AppConst.SceneType.Unit))
      { // まだヘルプを表示していなかったら
        App.layer.tutorial.ShowHelpView(AppConst.SceneType.Unit, () => {
          statusView.Init(unitVO);
          abilityView.Init(unitVO);
          episodeView.Init(unitVO, onClickEpisode);
        });
      }
      else
      {
        statusView.Init(unitVO);
        abilityView.Init(unitVO);
        episodeView.Init(unitVO, onClickEpisode);
      }
    }
  }
}
