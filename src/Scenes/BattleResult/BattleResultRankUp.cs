/*
 * Shows the rank-up panel after a battle. Set fills in the title icon and name, then the before
 * and after values of rank and stamina, using different colour values for the two. It also makes
 * the next button call Hide and stores the review flag. Show only activates the panel. Hide
 * deactivates it and, when the flag is set, raises a rate-box counter and asks for the rating box.
 */
using Core;
using Core.VO;
using Shared;
using UnityEngine.Events;
using UnityEngine.UI;
using UnityEngine;

namespace Scenes.BattleResult
{
  public class BattleResultRankUp : MonoBehaviour
  {
    [SerializeField]
    Button nextButton;

    /* 称号 */
    public Image title;

    /* プレイヤー名 */
    public Text playerName;

    /* プレイヤーランク */
    public Number rank;

    /* プレイヤーランクアップ後 */
    public Number afterRank;

    /* AP */
    public Number ap;

    /* AP上限（あと少し） */
    public Number nextAp;

    /* フレンド数 */
    public Number friendNum;

    /* フレンド数上限（あと少し） */
    public Number nextFriendNum;

    /* srレビュー */
    public bool isReview;

    /* ---------- method ---------- */

    public void Set(BattleResultScene scene, BattleResultVO vo)
    {
      Debug.Log("BattleResultRankUp.Set called");

      var player = vo.player;

      /* 称号 */
      title.sprite = scene.sceneAssets.Find<Sprite>(player.title.icon_path);
      /* プレイヤー名 */
      playerName.text = player.name;

      nextButton.SetListener(() =>
      {
        Hide();
      });

      // before
      var before = vo.player.before;
      /* プレイヤーランク */
      rank.SetNum(before.rank, 0x323232FF, 0);
      /* プレイヤースタミナ */
      ap.SetNumStr(before.stamina.ToString() + "/" + before.max_stamina, 0x323232FF);

      // after
      var after = vo.player.after;
      /* プレイヤーランク */
      afterRank.SetNum(after.rank, 0xF13333FF, 0);
      /* プレイヤースタミナ */
      nextAp.SetNumStr(after.stamina.ToString() + "/" + after.max_stamina, 0xF13333FF);

      /* SRレビューフラグ */
      isReview = vo.IsReview;
    }

    public void Show()
    {
      Debug.Log("BattleResultRankUp.Show called");

      // Set should run before Show, because Hide, triggered by the next button, reads the review
      // flag that Set stored.
      gameObject.SetActive(true);
    }

    public void Hide()
    {
      gameObject.SetActive(false);

      // Reviewのランクアップが起こったら評価促進BOXを表示する
      if (isReview)
      {
        // The counter is raised before the box is requested, so the box sees the updated count.
        RateBoxManager.Instance.IncrementCustomCounter((int)TimingTriggerVO.Timing.GetReviewRankUp);
        RateBoxManager.Instance.ShowRateBox(false);
      }
    }
  }
}
