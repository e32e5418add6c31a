/*
 * Runs new-player registration and the tutorial chain. Init branches on the player's register
 * status. With none, it fetches the starting titles, loads their icons, and sets up the name,
 * title and confirm views; the confirm step creates the player and then polls until registration
 * finishes. Once registration is finished, PlayTutorial asks the server for the current tutorial
 * step and loads its story, battle or home scene. The end of a story calls PlayTutorial again
 * until the tutorial is done.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Jalriren.Cri;
using AssetBundles;
using Core;
using Core.VO;
using Scenes.Battle;
using Scenes.Home;
using Scenes.Story;
using Shared;
using Shared.Modal;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Tutorial
{
  public class TutorialScene : BaseScene
  {
    [SerializeField] private TutorialInputNameView inputNameView;
    [SerializeField] private TutorialTitleSelectView titleSelectView;
    [SerializeField] private TutorialInputNameConfirmView inputNameConfirmView;

    /// <summary>
    /// Kept between the name step and the title step so the confirm view can display it.
    /// </summary>
    private string playerName = string.Empty;

    public static void Load()
    {
      LoadWithVO();
    }

    public static void LoadWithVO()
    {
      LoadScene("Tutorial",
        baseScene =>
        {
          var scene = baseScene as TutorialScene;
          scene.Init();
        },
        BaseScene.SceneMode.RemoveAllScenes
      );
    }

    public void Init()
    {
      SetCommonCamera();

      switch (App.core.player.register_status)
      {
        // 名前入力
        case PlayerVO.REGISTER_STATUS.NONE:
          CriUtil.SetVolume(0.5f, 0.5f, 0.5f, 0.5f);
          App.cri.bgm.CueSheetPlay("name_entry01", true);
          App.cri.bgm.UnloadLastCueSheet();
          App.proxy.player.InitialTitles()
          .Done(vo =>
          {
            // The views are set up only after the title icons are loaded, because the title and
            // confirm views look up their sprites in sceneAssets.
            StartCoroutine(
              sceneAssets.LoadAssetsFromBundle(
                Paths.title_icon,
                vo.titles.Select(title => title.icon_path).ToList(),
                typeof(Sprite),
                _ =>
                {
                  inputNameView.Init(OnInputName);
                  titleSelectView.Init(OnSelectTitle, vo.titles, sceneAssets);
                  inputNameConfirmView.Init(OnInputNameConfirm, sceneAssets);
                  PlayInputName();
                }
              )
            );
          })
          .Catch(ShowError);
          break;
        // 処理中
        case PlayerVO.REGISTER_STATUS.PROGRESS:
          // When registration is in progress, name entry is skipped and polling resumes directly.
          App.cri.bgm.CueSheetPlay("name_entry01", true);
          App.cri.bgm.UnloadLastCueSheet();
          StartCoroutine(PlayProgress());
          break;
        // 処理完了
        case PlayerVO.REGISTER_STATUS.FINISH:
          PlayTutorial();
          break;
        // エラー
        case PlayerVO.REGISTER_STATUS.ERROR:
          PlayError();
          break;
        default:
          Debug.LogError("unknown player.register_status:" + App.core.player.register_status);
          break;
      }
    }

    private void PlayInputName()
    {
      inputNameView.Show();

      App.layer.modal.HideLoading();
      App.layer.modal.HideBlankModal();
    }

    /// <summary>
    /// Reloads the player data every 0.5 seconds until register_status becomes FINISH, then records
    /// the created player and moves on to the tutorial. A rejected reload shows the error and stops
    /// polling.
    /// </summary>
    private IEnumerator PlayProgress()
    {
      App.layer.modal.ShowLoading(1.40f);
      while (true)
      {
        var promise = new SPromise();
        promise.Catch(ShowError);        
        yield return App.proxy.player.Init(promise);        
        if (promise.isRejected)
        {
          yield break;
        }
        if (App.core.player.register_status == PlayerVO.REGISTER_STATUS.FINISH)
        {
          AppsFlyerManager.trackCreatedPlayer();
          break;
        }
        yield return new WaitForSeconds(0.5f);
      }
      App.layer.modal.HideLoading();
      PlayTutorial();
    }

    private void PlayTutorial()
    {
      App.proxy.player.CurrentTutorial()
      .Done(vo =>
      {
        // Stored on the player, so later reads, including the graphic_paths check below, use this
        // step.
        App.core.player.tutorial = vo;

        switch (vo.tutorial_type)
        {
          case TutorialVO.TutorialType.Story:
            AppsFlyerManager.trackTutorial(vo.story_code);
            // The story is loaded additively, so this scene stays loaded to receive OnFinishStory.
            StoryScene.Load(vo.story_code, OnFinishStory, SceneMode.Additional);
            break;
          case TutorialVO.TutorialType.Battle:
            App.layer.modal.HideLoading();
            App.layer.modal.HideBlankModal();
            // Steps that have tutorial graphics show them first and start the battle when they are
            // dismissed. Steps without graphics start the battle right away, with two empty lists.
            if (App.core.player.tutorial.graphic_paths.Count() > 0)
            {
              ShowTutorialView(() =>
              {
                BattleScene.LoadAndStartBatle(vo.dungeon_code, new List<int>(), new List<int>());
              });
            }
            else
            {
              BattleScene.LoadAndStartBatle(vo.dungeon_code, new List<int>(), new List<int>());
            }
            break;
          case TutorialVO.TutorialType.Function:
            HomeScene.Load();
            break;
          default:
            HomeScene.Load();
            break;
        }
      })
      .Catch(ShowError);
    }

    private void PlayError()
    {
    }

    /// <summary>
    /// A finished tutorial leads Home. Otherwise the server is asked for the next step, which
    /// continues the chain.
    /// </summary>
    private void OnFinishStory()
    {
      if (App.core.player.IsTutorialFinished)
      {
        HomeScene.Load();
      }
      else
      {
        PlayTutorial();
      }
    }

    private void OnInputName(string playerName)
    {
      // Accepts lengths from 2 to 8 inclusive. For example, a 1-character name is rejected with an
      // error and the title step is not shown.
      if (playerName.Length > 1 && playerName.Length < 9)
      {
        this.playerName = playerName;
        titleSelectView.Show();
      }
      else
      {
        ShowError(new System.Exception("2文字以上8文字以下で入力してください"));
      }
    }

    private void OnSelectTitle(TitleVO titleVO)
    {
      inputNameConfirmView.Show(playerName, titleVO);
    }

    private void OnInputNameConfirm(string playerName, int titleCode)
    {
      // On success, all three entry views are hidden and the scene switches to polling the
      // registration status.
      StartCoroutine(App.proxy.player.Create(playerName, titleCode, () =>
      {
        inputNameView.Hide();
        titleSelectView.Hide();
        inputNameConfirmView.Hide();
        StartCoroutine(PlayProgress());
      }, ShowError));
    }
  }
}
