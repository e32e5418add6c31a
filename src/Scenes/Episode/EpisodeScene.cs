/*
 * Starts and hosts the episode playback scene. Load shows a loading overlay, fetches the episode
 * by code, loads the Episode scene and hands it the data. The scene then reloads assets, wires the
 * skip dialog and starts EpisodeView playback. Finishing, by skip or by the view's callback, stops
 * BGM, runs onFinish and unloads the scene when it was opened additively.
 */
using System;
using System.Collections;
using Core;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Episode
{
  public class EpisodeScene : BaseScene
  {

    #region serialize fields

    [SerializeField] Button skipButton;
    [SerializeField] EpisodeSkipDialog skipDialog;

    #endregion // serialize fields

    #region fields passed from outside

    /// <summary>
    /// エピソードのコード
    /// </summary>
    [HideInInspector] public int episodeCode;

    /// <summary>
    /// エピソードが終わったら、どうやって遷移するか
    /// </summary>
    [HideInInspector] public Action onFinish;

    /// <summary>
    /// エピソードのシーンモード
    /// </summary>
    BaseScene.SceneMode sceneMode;

    #endregion // fields passed from outside

    /// <summary>
    /// Load the specified onFinish which assigned to Action and sceneMode which assigned to Additional.
    /// </summary>
    /// <param name="code">エピソードのコード</param>
    /// <param name="onFinish">エピソード終了後の処理</param>
    /// <param name="sceneMode">Scene mode(SceneMode.Additional or SceneMode.Single)</param>
    public static void Load(int code, Action onFinish = null, BaseScene.SceneMode sceneMode = BaseScene.SceneMode.Additional)
    {
      App.layer.modal.ShowLoading(0.3f);
      App.layer.menu.HideMenuButton();
      // On failure ShowError runs instead of loading the scene.
      App.proxy.episode.ShowEpisode(code)
        .Done(episodeResVO =>
        {
          LoadWithVO(episodeResVO.episode, onFinish, sceneMode);
        })
      .Catch(ShowError);
    }

    static void LoadWithVO(Core.VO.EpisodeVO vo, Action onFinish = null, BaseScene.SceneMode sceneMode = BaseScene.SceneMode.Additional)
    {
      LoadScene("Episode", baseScene =>
      {
        // The loaded scene's root is expected to be an EpisodeScene; its fields are set before the
        // asset load starts.
        var scene = baseScene as EpisodeScene;
        scene.episodeCode = vo.code;
        scene.onFinish = onFinish;
        scene.sceneMode = sceneMode;
        scene.StartCoroutine(scene.LoadAssets(vo));
      }, sceneMode);
    }

    /// <summary>
    /// Episodeの演出に必要な素材を読み込む
    /// </summary>
    /// <param name="vo">episodeVO</param>
    IEnumerator LoadAssets(Core.VO.EpisodeVO vo)
    {
      // Drops a previous episode's assets and unloads unused resources before loading this
      // episode's.
      sceneAssets.Dispose();
      yield return Resources.UnloadUnusedAssets();

      // Backgrounds and chip prefabs load as GameObjects, body and clothing parts as Sprites; Init
      // runs only after all four loads finish.
      yield return sceneAssets.Load(vo.BgAssetNames, typeof(GameObject));
      yield return sceneAssets.Load(vo.ChipNames, typeof(GameObject));
      yield return sceneAssets.Load(vo.ChipBodyNames, typeof(Sprite));
      yield return sceneAssets.Load(vo.ChipClothingNames, typeof(Sprite));

      Init(vo);
    }

    /// <summary>
    /// エピソード関係の初期化
    /// </summary>
    void Init(Core.VO.EpisodeVO vo)
    {

      skipButton.SetListener(() =>
      {
        skipDialog.Show();
      });
      skipButton.SetActive(true);

      skipDialog.Init(() =>
      {
        Finish();
      });

      View.Init(vo, sceneAssets, () =>
      {
        Finish();
      });

      // The overlay from Load stays up until the assets and the view are ready.
      App.layer.modal.HideLoading();
      View.Play();
    }

    /// <summary>
    /// Sceneが破棄されるタイミングで呼ばれる
    /// </summary>
    public override void Dispose()
    {
      // シーン遷移時に初期化しておく
      episodeCode = 0;
      onFinish = null;
      View.Dispose();

      base.Dispose();
    }

    void Finish()
    {
      StartCoroutine(FinishInternal());
    }

    /// <summary>
    /// エピソードを終了させる
    /// </summary>
    IEnumerator FinishInternal()
    {
      if (App.cri.bgm.IsPlaying)
      {
        App.cri.bgm.Stop();
      }
      // onFinish runs before the unload, while this scene is still loaded.
      if (onFinish != null)
        onFinish();

      // Only a scene opened additively is unloaded here.
      if (sceneMode == BaseScene.SceneMode.Additional)
        yield return BaseScene.Unload("Episode");
    }

    #region properties

    /// <summary>
    /// Looks the component up on every access.
    /// </summary>
    public EpisodeView View { get { return GetComponent<EpisodeView>(); } }

    #endregion
  }
}
