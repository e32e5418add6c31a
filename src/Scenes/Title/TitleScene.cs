/*
 * Drives the title screen: it shows the build version, runs the start-up login sequence as a
 * coroutine, binds the title buttons, and sends the player to the scene that matches their saved
 * state. Load replaces every open scene with the Title scene and then calls Init, which chooses
 * the WebGL or the mobile login path by platform. The mobile path resolves the host, loads the
 * asset-bundle manifest, creates and signs in the user, and only then binds the buttons and plays
 * the opening animation. The showTerms flag comes from the stored terms agreement and routes the
 * start, transfer and link buttons to the terms dialog until the player agrees.
 */
using System.Collections;
using Jalriren.Cri;
using AssetBundles;
using Core;
using Core.VO;
using Scenes.Home;
using Shared;
using Shared.Modal;
using UnityEngine;
using UnityEngine.UI;

namespace Scenes.Title
{
  public class TitleScene : BaseScene
  {
    [SerializeField] private Image gameStartImage;
    [SerializeField] private Text version;
    [SerializeField] private Button gameStartButton;
    [SerializeField] private Button infoButton;
    [SerializeField] private Button transfarButton;
    [SerializeField] private Button linkButton;
    [SerializeField] private Button cacheClearButton;
    [SerializeField] private PlayerTransferWindow playerTransferWindowPrefab;
    [SerializeField] private TermsDialogView termsDialogView;
    /// <summary>
    /// True while no terms agreement is stored. LoginForMobile sets it and
    /// OnClickAgreeToTermsButton clears it.
    /// </summary>
    [HideInInspector] private bool showTerms = false;

    public TitleScene()
    {
    }

    public static void Load()
    {
      // Init hides this loading overlay again once the scene exists.
      App.layer.modal.ShowLoading(1.40f);
      LoadScene("Title",
        baseScene =>
        {
          // The callback receives the base type. If the loaded root is not a TitleScene, the cast
          // yields null and Init is never reached.
          var titleScene = baseScene as TitleScene;
          titleScene.Init();
        },
        BaseScene.SceneMode.RemoveAllScenes
      );
    }

    public void Init()
    {
      App.layer.modal.HideLoading();
      version.text = string.Format("ver {0}", App.Instance.GetVersion());
      // Development builds show the version text in a different colour from other builds.
      version.color = ((App.IsDevelopmentBuild) ? (0xFFFF80FFu.ToColor()) : (0xFFFFFFFFu.ToColor()));

      // Agreeing in the dialog clears showTerms and saves the agreement, so the gated buttons act
      // directly from then on.
      termsDialogView.Init(OnClickAgreeToTermsButton);
      if (Application.platform == RuntimePlatform.WebGLPlayer)
      {
        StartCoroutine(LoginForWebGL());
      }
      else
      {
        StartCoroutine(LoginForMobile());
      }
    }

    /// <summary>
    /// Goes straight from host and bundle setup to loading the player and leaving the title, with
    /// no status checks, user creation or button setup. All steps share one promise whose Catch
    /// shows the error. Only the rejection check after player initialisation stops the coroutine;
    /// the earlier steps run regardless of earlier failures.
    /// </summary>
    public static IEnumerator LoginForWebGL()
    {
      var promise = new SPromise();
      promise.Catch(ShowError);      
      yield return App.Instance.SetHost(promise);
      yield return App.Instance.InitAssetBundle();
      yield return App.proxy.player.Init(promise);
      if (promise.isRejected)
      {
        yield break;
      }
      if (promise.isRejected)
      {
        promise.Resolve();
      }
      GoNextScene();
    }

    /// <summary>
    /// Each step waits for the previous one. The access-point status that SetHost produces is
    /// checked before any bundle or user work, so an error or an expired build stops the sequence
    /// here with a dialog.
    /// </summary>
    private IEnumerator LoginForMobile()
    {
      var promise = new SPromise();
      // ①エントリーポイント取得
      yield return App.Instance.SetHost(promise);
      // 起動処理失敗
      if (ServerConfig.Instance.apStatus == AccessPointVO.ApStatus.Error)
      {
        // After a start-up error, confirming the dialog reloads the whole title scene, which
        // retries from the beginning.
        ShowTitleError("エラー", () => Load());
        yield break;
      }
      // 有効期限切れ
      if (ServerConfig.Instance.apStatus == AccessPointVO.ApStatus.Expired)
      {
        // An expired version sends the player to the store page instead of retrying.
        ShowTitleError("バージョンアップ", () => App.Instance.ShowStoreLink());
        yield break;
      }
      // AssetBundleのマニフェストファイル取得処理
      yield return App.Instance.InitAssetBundle();
      // BGM再生
      App.cri.bgm.PlayTitle();

      // ③ユーザー認証、ユーザー取得
      // A failed sign-in opens the window that reloads the title, so the player can try again.
      promise.Catch(e => ShowError(e as GoToTitleException ?? new GoToTitleException(e.Message, e)));
      // CreateUser and LoginUser share the promise, so a rejection in either is reported through
      // the Catch above and ends the coroutine before any button is bound.
      yield return App.Instance.CreateUser(promise);
      if (promise.isRejected)
      {
        yield break;
      }
      yield return App.Instance.LoginUser(promise);
      if (promise.isRejected)
      {
        yield break;
      }

      // ボタン表示
      gameStartButton.SetListener(() =>
      {
        // The flag is read at click time, so an agreement given later in the dialog takes effect
        // without rebinding the button.
        if (showTerms)
        {
          termsDialogView.Show();
        }
        else
        {
          StartCoroutine(GameStartForMobile());
        }
      });
      infoButton.SetListener(() =>
      {
        App.OpenURL(Shared.Utils.URLUtil.GetInformation());
      });
      transfarButton.SetListener(OnTransferButtonClick);
      linkButton.SetListener(OnLinkButtonClick);
      cacheClearButton.SetListener(() =>
      {
        // File deletion runs as a coroutine, so it may still be in progress when the confirmation
        // window opens. The two cache clears happen immediately.
        StartCoroutine(CriJalrirenManager.Instance.DeleteAllFiles());
        Caching.ClearCache();
        AssetBundleManager.DeleteAllCache();
        App.layer.modal.OpenConfirmWindow("確認", "キャッシュクリアしました。", (ConfirmWindow w) => {
          w.Close();
        });
      });

      // 初回表示時規約へのリンクを表示するか
      if (AgreeToTerms.Instance.agreeToTerms)
      {
        showTerms = false;
      }
      else
      {
        showTerms = true;
      }

      // The title animation runs last, after the buttons are bound. When it ends, the loading and
      // blank modals are hidden.
      yield return ShowTitle();
    }

    /// <summary>
    /// Until the terms are agreed, a click shows the terms dialog instead of opening the transfer
    /// window. OnLinkButtonClick follows the same rule for the link window.
    /// </summary>
    private void OnTransferButtonClick()
    {
      if (showTerms)
      {
        termsDialogView.Show();
      }
      else
      {
        PlayerTransferWindow window = PlayerTransferWindow.BuildForTransfer(playerTransferWindowPrefab.gameObject, true);
        window.Open();
      }
    }

    private void OnLinkButtonClick()
    {
      if (showTerms)
      {
        termsDialogView.Show();
      }
      else
      {
        PlayerTransferWindow window = PlayerTransferWindow.BuildForLink(playerTransferWindowPrefab.gameObject, true);
        window.Open();
      }
    }

    /// <summary>
    /// Clears the in-memory flag and also saves the agreement, so the next LoginForMobile also sets
    /// showTerms to false.
    /// </summary>
    private void OnClickAgreeToTermsButton()
    {
      showTerms = false;

      AgreeToTerms prefs = AgreeToTerms.Instance;
      prefs.agreeToTerms = true;
      prefs.Save();

      termsDialogView.Hide();
    }

    private IEnumerator ShowTitle()
    {
      // Expects an Animator on this object with a Start state in layer 0.
      var anim = GetComponent<Animator>();
      anim.Play("Start", 0, 0f);
      // Waits one frame so the Animator has switched to Start before WaitForAnimation checks its
      // state.
      yield return null;
      yield return new WaitForAnimation(anim, 0, 1f);

      App.layer.modal.HideLoading();
      App.layer.modal.HideBlankModal();
    }

    /// <summary>
    /// Hides both overlays, then resets the server configuration and sets its environment to None
    /// before opening the dialog. The body text is the server's apMessage. onFinish runs only after
    /// the window is closed.
    /// </summary>
    private void ShowTitleError(string title, System.Action onFinish)
    {
      App.layer.modal.HideLoading();
      App.layer.modal.HideBlankModal();
      ServerConfig.Instance.Reset();
      ServerConfig.Instance.SetEnvironment(Environment.None);
      App.layer.modal.OpenConfirmWindow(title, ServerConfig.Instance.apMessage, (ConfirmWindow w) =>
      {
        w.Close();
        onFinish();
      });
    }

    /// <summary>
    /// Reloads the player data, then compares the server's asset version with the stored one. When
    /// a download is needed, the version is saved only after the download scene calls back.
    /// </summary>
    private IEnumerator GameStartForMobile()
    {
      var promise = new SPromise();
      promise.Catch(ShowError);
      yield return App.proxy.player.Init(promise);
      if (promise.isRejected)
      {
        yield break;
      }
      if (promise.isRejected)
      {
        promise.Resolve();
      }
      // Read once, so the version saved afterwards is the same value that NeedToDownload checked.
      string assetsVersion = ServerConfig.Instance.assetsVersion;
      if (App.Instance.NeedToDownload(assetsVersion))
      {
        DownloadScene.Load(() =>
        {
          App.Instance.SaveAssetsVersion(assetsVersion);
          GoNextScene();
        });
      }
      else
      {
        App.Instance.SaveAssetsVersion(assetsVersion);
        GoNextScene();
      }
    }

    /// <summary>
    /// A player whose status is BATTLE goes to the battle even if the tutorial is unfinished; any
    /// other player with an unfinished tutorial goes to the tutorial. Otherwise the status picks
    /// the scene: for example, DUNGEON_ENTRY loads the dungeon entry scene with the stored entry
    /// data.
    /// </summary>
    public static void GoNextScene()
    {
      if (App.core.player.IsTutorialFinished == false &&
          App.core.player.status != PlayerVO.STATUS.BATTLE)
      {
        Scenes.Tutorial.TutorialScene.Load();
        return;
      }
      PlayerVO player = App.core.player;
      switch (player.status) {
        case PlayerVO.STATUS.NORMAL:
          if (player.IsTutorialFinished) {
            Scenes.Home.HomeScene.Load();
          } else {
            Scenes.Tutorial.TutorialScene.Load();
          }
          break;
        case PlayerVO.STATUS.BATTLE:
          Scenes.Battle.BattleScene.Load(player.battle);
          break;
        case PlayerVO.STATUS.DUNGEON_ENTRY:
          Scenes.DungeonEntry.DungeonEntryScene.LoadWithVO(player.dungeon_entry);
          break;
        case PlayerVO.STATUS.BATTLE_RESULT:
          Scenes.BattleResult.BattleResultScene.Load();
          break;
        default:
          // An unknown status is only logged, and no scene is loaded.
          Debug.LogError("unknown player.status:" + player.status);
          break;
      }
    }
  }
}
