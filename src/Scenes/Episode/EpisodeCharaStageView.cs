/*
 * Creates one character view per unit of the episode and routes character commands to them by
 * name. Each Do method fills defaults, overrides them with matching command arguments, looks the
 * character up with Chara, and logs and stops if it is missing. DoShow and DoMotion end without
 * waiting on the character. DoWalk and DoEmote yield the character's own coroutine, so the caller
 * waits for it.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using UnityEngine;

namespace Scenes.Episode
{
  public class EpisodeCharaStageView : BaseScript
  {

    #region serialize fields

    [SerializeField] EpisodeCharaView originChara;

    #endregion // serialize fields

    EpisodeView view;
    List<EpisodeCharaView> charas;

    /// <summary>
    /// 初期化
    /// </summary>
    public void Init(EpisodeView view)
    {
      this.view = view;

      this.charas = new List<EpisodeCharaView>();

      foreach (var vo in view.vo.units)
      {
        // The template is deactivated first, so each clone is made from an inactive template.
        originChara.Deactivate();

        var chara = this.AddPrefab<EpisodeCharaView>(originChara.gameObject);
        chara.Init(vo, view.assets);
        charas.Add(chara);
      }
    }

    /// <summary>
    /// 破棄
    /// </summary>
    public override void Dispose()
    {
      // Dispose before Init returns here without touching anything.
      if (charas == null) return;

      foreach (var chara in charas)
      {
        GameObject.Destroy(chara.gameObject);
      }
      charas = null;
    }

    /// <summary>
    /// キャラクター全体の表情を初期化
    /// </summary>
    public void ResetAllEmotes()
    {
      foreach (var chara in charas)
      {
        chara.HideEmote();
      }
    }

    /// <summary>
    /// キャラクター表示
    /// </summary>
    /// <param name="targetCode">表示キャラ</param>
    /// <param name="args">コマンド</param>
    public IEnumerator DoShow(string targetCode, List<KeyValuePair<string, string>> args)
    {
      // Defaults: a character given no x or y argument is placed at 0, 0.
      var options = new Dictionary <string, string > () {
        { "x", "0"},
        { "y", "0"}
      };
      // Only keys already present are taken, e.g. args [(cmd, value), (x, "2"), (z, "9")] give x
      // "2" and y "0" and drop z.
      options = EpisodeUtil.ParseArgs(options, args);
      var chara = Chara(targetCode);

      if (chara == null)
      {
        Debug.LogError("chara not found in #DoShow: " + targetCode);
        yield break;
      }

      chara.DoShow(options);
    }

    /// <summary>
    /// キャラクターのモーション
    /// </summary>
    /// <returns>The motion.</returns>
    /// <param name="targetCode">Target code.</param>
    /// <param name="args">Arguments.</param>
    public IEnumerator DoMotion(string targetCode, List<KeyValuePair<string, string>> args)
    {
      var options = new Dictionary <string, string > () {
        { "times", "1" }
      };
      options = EpisodeUtil.ParseArgs(options, args);

      var chara = Chara(targetCode);

      if (chara == null)
      {
        Debug.LogError("chara not found in #DoMotion: " + targetCode);
        yield break;
      }

      // The first pair's value, the command's own value, names the motion; options carry only
      // times.
      chara.DoMotion(args[0].Value, options);
    }

    /// <summary>
    /// キャラクター移動開始
    /// </summary>
    /// <param name="targetCode">移動キャラ</param>
    /// <param name="args">コマンド</param>
    public IEnumerator DoWalk(string targetCode, List<KeyValuePair<string, string>> args)
    {
      var options = new Dictionary <string, string > () {
        { "x", "0"}
      };
      options = EpisodeUtil.ParseArgs(options, args);

      var chara = Chara(targetCode);

      if (chara == null)
      {
        Debug.LogError("chara not found in #DoWalk: " + targetCode);
        yield break;
      }

      // Waits until the character's walk coroutine finishes.
      yield return chara.DoWalk(options);
    }

    /// <summary>
    /// キャラクターのエモート開始
    /// </summary>
    /// <param name="targetCode">対象キャラ</param>
    /// <param name="args">コマンド</param>
    public IEnumerator DoEmote(string targetCode, List<KeyValuePair<string, string>> args)
    {
      var options = new Dictionary <string, string > () {
        { "times", "1"},
        { "bg", "normal"}
      };
      options = EpisodeUtil.ParseArgs(options, args);

      var chara = Chara(targetCode);

      if (chara == null)
      {
        Debug.LogError("chara not found in #DoEmote: " + targetCode);
        yield break;
      }

      // The first pair's value names the emote, which is passed along with view.EpisodeAssets; bg
      // defaults to "normal".
      yield return chara.DoEmote(args[0].Value, options, view.EpisodeAssets);
    }

    /// <summary>
    /// キャラクターを取得
    /// </summary>
    public EpisodeCharaView Chara(string targetCode)
    {
      // First view whose name equals the code, or null when none matches.
      return charas.FirstOrDefault(c => c.name == targetCode);
    }
  }
}
