/*
 * Builds one background view per background asset of the episode and switches between them when a
 * line's content holds background commands. Play splits the content into segments, parses each
 * into key/value pairs and dispatches on the first key through commandFunc; only the show handler
 * is registered.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using UnityEngine;

namespace Scenes.Episode
{
  public class EpisodeBgStageView : BaseScript
  {

    #region serialize fields

    [SerializeField] EpisodeBgView originBg;

    #endregion // serialize fields

    List<EpisodeBgView> bgs;
    Dictionary<string, System.Func<EpisodeLineVO, List<KeyValuePair<string, string>>, IEnumerator>> commandFunc;

    public void Init(EpisodeView view)
    {
      this.bgs = new List<EpisodeBgView>();

      // Each asset becomes a child view named after its path, which DispatchShowCommand matches
      // against.
      foreach (var bgPath in view.vo.BgAssetNames)
      {
        var bg = this.AddPrefab<EpisodeBgView>(originBg.gameObject);
        bg.Init(bgPath, view.assets);
        bgs.Add(bg);
      }

      // "show" is the only background command; any other name is logged and skipped in Play.
      commandFunc = new Dictionary<string, Func<EpisodeLineVO, List<KeyValuePair<string, string>>, IEnumerator>>()
      {
        { "show", DispatchShowCommand }
      };
    }

    /// <summary>
    /// 破棄
    /// </summary>
    public override void Dispose()
    {
      // Lets Dispose run before Init or run twice; in that case base.Dispose is not reached.
      if (bgs == null) return;

      foreach (var bg in bgs)
      {
        GameObject.Destroy(bg.gameObject);
      }
      bgs = null;

      base.Dispose();
    }

    /// <summary>
    /// プレイ
    /// </summary>
    public IEnumerator Play(EpisodeLineVO vo)
    {
      // 配列でコンテンツリストを取得する
      var contents = EpisodeUtil.ParseLineContent(vo.content);

      // 配列に格納してあるそれぞれのコマンドを読み込んでいき
      foreach (var content in contents)
      {
        // 背景操作に関するコマンドをパースする
        var args = EpisodeUtil.ParseCommandContent(content);

        var command = args.First().Key;
        // Unknown commands are logged and skipped so the remaining segments still run.
        if (command == null || !commandFunc.ContainsKey(command))
        {
          Debug.LogError("Invalid command: " + content);
          continue;
        }

        // Yielding the handler makes Play finish each command before starting the next.
        yield return commandFunc[command].Invoke(vo, args);
      }
    }

    IEnumerator DispatchShowCommand(EpisodeLineVO vo, List<KeyValuePair<string, string>> args)
    {
      foreach (var bg in bgs)
      {
        // The target comes from vo.BgPath, not from args; with BgPath "bg_a", the view named
        // "bg_a" is shown and every other one is hidden.
        if (bg.name == vo.BgPath)
          bg.ShowImmediately();
        else
          bg.Deactivate();
      }
      yield break;
    }

  }
}
