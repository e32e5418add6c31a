/*
 * Runs the battle result screen from the fetched result to the following scene. Load fetches the
 * result, and LoadWithVO copies the player's rank, stamina and points into the shared state before
 * loading the scene. LoadAssets loads every icon and illustration, then Init draws the screen,
 * fades it in and opens the rank-up panel when needed. From there the buttons lead to friend
 * candidates, a story, the next scene, the tutorial, a retry or a repeated clear. Retry and
 * repeated clear check stamina first and, when it is short, offer AP items through a confirmation
 * that ends in UseItem.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.VO;
using Scenes.Dungeon;
using Scenes.Home;
using Scenes.Story;
using Scenes.Tutorial;
using Shared;
using Shared.Modal;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.BattleResult
{
  public class BattleResultScene : BaseScene
  {
    [SerializeField]
    UnityEngine.UI.Button rewardNextButton;
    [SerializeField]
    UnityEngine.UI.Button rewardNextButtonForList;
    [SerializeField]
    UnityEngine.UI.Button friendNextButton;
    [SerializeField]
    UnityEngine.UI.Button retryButton;
    [SerializeField]
    UnityEngine.UI.Button dungeonSkipButton;
    [SerializeField]
    Number dungeonSkipTicketNum;

    [SerializeField]
    GameObject characterBase;
    [SerializeField]
    BattleResultPlayer player;
    [SerializeField]
    BattleResultItems items;

    [SerializeField]
    GameObject cardsGO, rewardsGO, friendGO;

    [SerializeField]
    Text friendNum;

    [SerializeField]
    BattleResultRankUp rankUp;

    [SerializeField]
    Sprite nextDeckImage;
    [SerializeField]
    Sprite nextRetryImage;

    /* ---------- method ---------- */

    public static void Load()
    {
      Debug.Log("BattleResult.Load called");

      App.layer.modal.ShowLoading();

      // On failure the error goes to BaseScene.ShowError and no scene is loaded.
      App.proxy.battleResult.Get ()
      .Done(LoadWithVO)
      .Catch(BaseScene.ShowError);
    }

    public static void LoadWithVO(BattleResultVO vo)
    {
      Debug.Log("BattleResult.LoadWithVO called");

      // The shared player state is updated before the scene load is requested, whatever happens to
      // the scene afterwards.
      UpdatePlayerInfo(vo);

      // The callback receives the loaded scene, and the asset coroutine runs on that instance
      // because this method is static.
      LoadScene(
        "BattleResult",
        (baseScene) =>
        {
          var scene = baseScene as BattleResultScene;

          scene.StartCoroutine(scene.LoadAssets(vo));
        },
        SceneMode.RemoveAllScenes
      );
    }


    public IEnumerator LoadAssets(BattleResultVO vo)
    {
      Debug.Log("BattleResult.LoadAssets phase1");

      // ToList on a string is StringExtensions.ToList, so the title icon path starts a list of its own.
      var title_icons = vo.player.title.icon_path.ToList();
      // One face icon path per unit, derived from its avatar code.
      var face_icons = vo.units.Select((u) => UnitVO.FaceIconPath(u.avatar_code)).ToList();

      // Candidate friends add their own title and face icons. Both lists are de-duplicated: faces
      // just below, titles when passed to the loader.
      if (vo.candidate_friends.Any())
      {
        title_icons.AddRange(vo.candidate_friends.Select((f) => f.title.icon_path));
        face_icons.AddRange(vo.candidate_friends.Select((f) => f.unit.face_icon_path));
      }

      face_icons = face_icons.Distinct().ToList();

      Debug.Log("BattleResult.LoadAssets phase2");

      // Each yield waits for its load to finish, and Init runs only after all of them, so the Find
      // calls in InitVO can find these assets.
      yield return sceneAssets.Load(new List<string> { vo.navi.illustration_path }, typeof(GameObject));
      yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.title_icon, title_icons.Distinct().ToList(), typeof(Sprite));
      yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.char_face_icon, face_icons, typeof(Sprite));
      yield return RewardVO.LoadAssets(sceneAssets, vo.drops);

      Debug.Log("BattleResult.LoadAssets phase3");

      yield return Init(vo);
    }

    public IEnumerator Init(BattleResultVO vo)
    {
      Debug.Log("BattleResult.Init called");

      SetCommonCamera();
      // The screen is filled before FadeIn starts, so it becomes visible already complete.
      InitVO(vo);

      yield return FadeIn();

      // The rank-up panel opens only after the fade has finished, on top of the result screen.
      if (vo.IsRankUp)
      {
        AppsFlyerManager.trackRankUp();

        Debug.Log("BattleResult.Init, vo.IsRankUp is true");
        rankUp.Set(this, vo);
        rankUp.Show();
      }
    }

    public void InitVO(BattleResultVO vo)
    {
      // Clearing first keeps illustrations from stacking when InitVO runs again, which happens
      // after a repeated clear reloads the screen.
      characterBase.RemoveAll();
      var navi = characterBase.AddPrefab(sceneAssets.Find<GameObject>(vo.navi.illustration_path));
      var illustration = navi.AddComponent<IllustrationView>();
      illustration.Init();
      illustration.ShowHome();
      illustration.SetActive(true);

      player.Set(vo, sceneAssets);
      items.Set(vo, sceneAssets);

      SetFriends(vo);

      characterBase.SetActive(true);
      player.SetActive(true);
      items.SetActive(true);
      // The friend panel starts hidden; OnClickFriend swaps it in for the rewards.
      friendGO.SetActive(false);

      // 次へボタンが押されたらフレンド候補を表示する
      rewardNextButton.SetListener(() =>
      {
        OnClickFriend(vo);
      });
      rewardNextButtonForList.SetListener(() =>
      {
        OnClickFriend(vo);
      });

      // チュートリアルが終わっており、リトライ可能な場合のみリトライボタンを表示する
      if (App.core.player.IsTutorialFinished && vo.can_retry_flg)
      {
        retryButton.SetActive(true);
        retryButton.SetListener(() =>
        {
          OnClickRetryButton(vo);
        });
      }
      else
      {
        retryButton.SetActive(false);
      }

      // リトライボタンの画像は反復クエストの時と通常のクエストの時で変わる
      var image = retryButton.GetComponent<Image>();

      // 反復クエストの場合
      if (vo.dungeon_skip_flg)
      {
        dungeonSkipButton.SetActive(true);

        image.sprite = nextDeckImage;

        // チケットを所持している場合
        if (vo.dungeon_skip_ticket != null && vo.dungeon_skip_ticket.num > 0)
        {
          // The skip button stays visible but is clickable only with at least one ticket. A null
          // ticket counts as none.
          dungeonSkipButton.SetInteractable(true);
          dungeonSkipTicketNum.SetNum(vo.dungeon_skip_ticket.num);
          dungeonSkipButton.SetListener(() =>
          {
            // Only the dungeon code and deck id are passed on, not the whole result.
            OnClickDungeonSkipButton(vo.dungeon_code, vo.current_deck_id);
          });
        }
        // チケットを所持していない場合はボタンを押すことができない
        else
        {
          dungeonSkipButton.SetInteractable(false);
        }
      }
      // 通常のクエストの場合
      else
      {
        image.sprite = nextRetryImage;

        dungeonSkipButton.SetActive(false);
      }

      // バトルリザルト台詞を再生する
      illustration.PlayBattleResultVoice(vo.navi.result_voice);
    }

    public void OnClickFriend(BattleResultVO vo)
    {
      // With no candidates the friend panel is skipped and the flow goes on as if its next button
      // had been pressed.
      if (vo.candidate_friends.Any())
      {
        rewardsGO.SetActive(false);
        friendGO.SetActive(true);

        friendNextButton.SetListener(() =>
        {
          OnClickNextButton(vo);
        });
      }
      else
      {
        OnClickNextButton(vo);
      }
    }

    private void SetFriends(BattleResultVO vo)
    {
      // With 12 friends and a limit of 50 the label reads フレンド数 12/50.
      friendNum.text = string.Format("フレンド数 {0}/{1}", vo.friend_num, vo.max_friend_num);

      int count = vo.candidate_friends.Count;
      if (count == 0)
      {
        return;
      }

      // Inactive cells are included because cells hidden by an earlier call must still be found
      // and reused.
      var friendList = friendGO.GetComponentsInChildren<BattleResultFriend>(true);
      int max = friendList.Length;
      // The loop runs over cells, not candidates, so candidates beyond the cell count are logged
      // and not shown. With 3 candidates and 5 cells, cells 0–2 are filled and cells 3–4 are
      // hidden.
      if (count > max)
      {
        Debug.LogError("BattleResultScene, candidate_friends count > friendList.Length");
      }

      for (int i = 0; i < max; ++i)
      {
        var cell = friendList[i];
        if (i < count)
        {
          cell.SetActive(true);
          cell.Set(vo.candidate_friends[i], sceneAssets);
        }
        else
        {
          cell.SetActive(false);
        }
      }
    }

    /// <summary>
    /// Used after the first fetch and again after a repeated clear, so the shared state always
    /// matches the latest result.
    /// </summary>
    public static void UpdatePlayerInfo(BattleResultVO vo)
    {
      App.core.player.rank = vo.player.rank;
      App.core.player.stamina = vo.player.stamina;
      App.core.player.raid_point = vo.player.raid_point;
      App.core.player.charge_point = vo.player.charge_point;
    }

    void OnClickNextButton(BattleResultVO vo)
    {
      // All three next buttons are disabled together so a second tap cannot start another scene
      // change.
      rewardNextButton.interactable = false;
      rewardNextButtonForList.interactable = false;
      friendNextButton.interactable = false;

      // チュートリアルを終了
      if (vo.player.IsTutorialFinished)
      {
        // A story code of zero skips the story. Otherwise the story plays first and the next scene
        // loads from its completion callback.
        if (vo.story_code != 0)
        {
          StoryScene.Load(vo.story_code, () =>
          {
            vo.LoadNextScene();
          }, BaseScene.SceneMode.RemoveAllScenes);
        }
        else
        {
          vo.LoadNextScene();
        }
      }
      // チュートリアルを終了出ない場合は各自のチュートリアルが始まるシーンに飛ばす
      else
      {
        TutorialScene.Load();
      }
    }

    void OnClickRetryButton(BattleResultVO vo)
    {
      // Both overlays stay up until the AP item window opens. The path with enough stamina does
      // not hide them here.
      App.layer.modal.ShowBlankModal();
      App.layer.modal.ShowLoading();

      // スタミナが足りるかはチェックする必要がある
      App.proxy.dungeon.Show(vo.dungeon_code)
      .Done
      (
        (dungeon) =>
        {
          // スタミナが足りない場合はスタミナ回復モーダルを表示して終了
          if (App.core.player.stamina.stamina < dungeon.stamina)
          {
            // Stamina is short only when strictly below the cost, so stamina equal to the cost is
            // enough. Item icons are loaded only when missing, and only AP items are offered.
            App.proxy.item.GetStaminaItems()
            .Done
            (
              ((_vo) =>
              {
                StartCoroutine(sceneAssets.LoadAssetsFromBundleIfNotExisted(AssetBundles.Paths.item_icon,
                _vo.items.Select((item) => item.icon_path).ToList(), typeof(Sprite),
                ((_) =>
                {
                  App.layer.modal.OpenApRpItemWindow
                  (
                    ItemType.Ap,
                    _vo.items
                    .Where((item) => item.item_type == ItemType.Ap)
                    .ToList(),
                    dungeon,
                    sceneAssets,
                    ((window) =>
                    {
                      // Choosing an item does not use it yet; it opens the confirmation built by
                      // OnClickUseItemCell.
                      OnClickUseItemCell(window.rewardVO, ItemType.Ap, window.useNum, window.val);
                      window.Close();
                    }),
                    ((window) =>
                    {
                      window.Close();
                    })
                  );

                  App.layer.modal.HideLoading();
                  App.layer.modal.HideBlankModal();
                }))
              );
            })
            ).Catch(BaseScene.ShowError);
          }
          // スタミナが足りている場合はクエスト開始シーンに飛ぶ
          else
          {
            // With enough stamina the fetched dungeon data goes straight to the dungeon scene.
            DungeonScene.LoadDirectDungeon(dungeon);
          }
        }
      ).Catch(
        (e) =>
        {
          // If the dungeon fetch fails, the error is shown and the player is sent home.
          BaseScene.ShowError(e);

          HomeScene.Load();
        }
      );
    }

    /// <summary>
    /// Uses the same stamina check and item window as OnClickRetryButton. With enough stamina it
    /// posts a repeated clear and redraws this scene instead of loading the dungeon.
    /// </summary>
    void OnClickDungeonSkipButton(int dungeonCode, int currentDeckId)
    {
      App.layer.modal.ShowBlankModal();
      App.layer.modal.ShowLoading();

      // スタミナが足りるかはチェックする必要がある
      App.proxy.dungeon.Show(dungeonCode)
      .Done
      (
        (dungeon) =>
        {
          // スタミナが足りない場合はスタミナ回復モーダルを表示して終了
          if (App.core.player.stamina.stamina < dungeon.stamina)
          {
            App.proxy.item.GetStaminaItems()
            .Done
            (
              ((_vo) =>
              {
                StartCoroutine(sceneAssets.LoadAssetsFromBundleIfNotExisted(AssetBundles.Paths.item_icon,
                _vo.items.Select((item) => item.icon_path).ToList(), typeof(Sprite),
                ((_) =>
                {
                  App.layer.modal.OpenApRpItemWindow
                  (
                    ItemType.Ap,
                    _vo.items
                    .Where((item) => item.item_type == ItemType.Ap)
                    .ToList(),
                    dungeon,
                    sceneAssets,
                    ((window) =>
                    {
                      OnClickUseItemCell(window.rewardVO, ItemType.Ap, window.useNum, window.val);
                      window.Close();
                    }),
                    ((window) =>
                    {
                      window.Close();
                    })
                  );

                  App.layer.modal.HideLoading();
                  App.layer.modal.HideBlankModal();
                }))
              );
            })
            ).Catch(BaseScene.ShowError);
          }
          // スタミナが足りている場合はクエスト開始シーンに飛ぶ
          else
          {
            // 反復クエストのPOST
            var count = 1;
            // The count passed is 1. The response is a fresh result, which updates player info and
            // rebuilds this screen in place.
            App.proxy.dungeon.DelegateClear(dungeonCode, currentDeckId, count)
            .Done
            (
              ((vo) =>
              {
                // 通信して得られた情報を更新する
                UpdatePlayerInfo(vo);

                // リザルト画面の表示を更新する
                StartCoroutine(ReloadAfterSkip(vo));
              })
            ).Catch(BaseScene.ShowError);
          }
        }
      ).Catch(
        (e) =>
        {
          BaseScene.ShowError(e);

          HomeScene.Load();
        }
      );
    }

    /// <summary>
    /// LoadAssets ends in Init, so the screen is rebuilt and faded in again. The overlays from the
    /// skip tap are hidden only after that.
    /// </summary>
    private IEnumerator ReloadAfterSkip(BattleResultVO vo)
    {
      yield return LoadAssets(vo);

      App.layer.modal.HideLoading();
      App.layer.modal.HideBlankModal();
    }

    void OnClickUseItemCell(RewardVO vo, ItemType itemType, int num, int value)
    {
      var consumes = ConvertToConsumeVOs(vo, num);
      Shared.Modal.ResourceConsumeWindow.Config config = new ResourceConsumeWindow.Config();
      // For an item named X with num 2, value 20 and AP this reads "Xを2個使用し、APを20回復しますか？". Any
      // type other than Ap is labelled RP.
      config.mainStr = string.Format("{0}を{1}個使用し、{2}を{3}回復しますか？", vo.name, num, itemType == ItemType.Ap ? "AP" : "RP", value);
      config.vos = consumes;
      config.sceneAssets = sceneAssets;
      config.reward = null;
      config.onYesClick = ((window) =>
      {
        // The item is used only from the close callback, after the window has finished closing.
        window.Close(() =>
        {
          UseItem(vo, num);
        });
      });
      config.onNoClick = ((window) =>
      {
        window.Close();
      });

      App.layer.modal.OpenResourceConsumeWindow(config);
    }

    /// <summary>
    /// ChargePoint buys stamina with points, and Item uses the item by its code. Any other type
    /// does nothing and shows no modal.
    /// </summary>
    void UseItem(RewardVO rewardVO, int num)
    {
      switch (rewardVO.content_type)
      {
        case RewardType.ChargePoint:
          App.layer.modal.ShowBlankModal();
          App.proxy.dungeon.BuyStamina(num)
          .Done
          (
            ((vo) =>
            {
              // appsflyerにログ送信
              int spendNum = App.core.player.charge_point.Point - vo.charge_point.Point;
              AppsFlyerManager.trackSpentingPower(AppsFlyerManager.SpentPowerType.Ap, spendNum);

              // spendNum above reads the old charge point, so it must be computed before this
              // overwrite: 500 before and 450 after reports 50.
              App.core.player.stamina = vo.stamina;
              App.core.player.charge_point = vo.charge_point;
              App.layer.modal.HideBlankModal();
            })
          )
          .Catch(BaseScene.ShowError);
          break;
        case RewardType.Item:
          App.layer.modal.ShowBlankModal();
          App.proxy.dungeon.UseStaminaItem(rewardVO.code, num)
          .Done
          (
            ((vo) =>
            {
              App.core.player.stamina = vo.stamina;
              App.layer.modal.HideBlankModal();
            })
          )
          .Catch(BaseScene.ShowError);
          break;
        default:
          break;
      }
    }

    /// <summary>
    /// Builds the one-entry list for the confirmation window. For charge points it passes the
    /// player's free points as the third argument, and for an item the item's own num. Other types
    /// give an empty list.
    /// </summary>
    List<ResourceConsumeVO> ConvertToConsumeVOs(RewardVO vo, int num)
    {
      List<ResourceConsumeVO> consumeVOs = new List<ResourceConsumeVO>();

      switch (vo.content_type)
      {
        case RewardType.ChargePoint:
          consumeVOs.Add(
            ResourceConsumeVO.Build(vo, num, App.core.player.charge_point.free_point, false)
          );
          break;
        case RewardType.Item:
          consumeVOs.Add(
            ResourceConsumeVO.Build(vo, num, vo.num, false)
          );
          break;
        default:
          break;
      }

      return consumeVOs;
    }

    public override IEnumerator FadeIn()
    {
      yield return fader.FadeIn();
    }

    public override IEnumerator FadeOut()
    {
      yield return fader.FadeOut();
    }
  }
}
