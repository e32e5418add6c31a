/*
 * Fills the player panel of the result screen from the result's player data, using the values
 * after the battle. It shows the title icon, the name, the experience gauge, how much experience
 * is left to the next rank, the experience gained and the rank number.
 */
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.BattleResult
{
  public class BattleResultPlayer : MonoBehaviour
  {
    /* 称号 */
    public Image title;

    /* プレイヤー名 */
    public Text playerName;

    /* 次のランクまであと・・ */
    public Text nextRank;

    /* プレイヤーランク */
    public Number rank;

    /* 経験値ゲージ */
    public Image exp;

    /* 経験値量 */
    public Text expValue;


    /* ---------- method ---------- */

    public void Set(BattleResultVO vo, SceneAssets assets)
    {
      var player = vo.player;

      /* 称号 */
      title.sprite = assets.Find<Sprite>(vo.player.title.icon_path);
      /* プレイヤー名 */
      playerName.text = vo.player.name;
      /* 経験値ゲージ */
      var after = vo.player.after;
      // The gauge fill is exp divided by next_exp: 30 of 120 gives 0.25. The text below would then
      // show 120 − 30 = 90 to go, and it stays empty when next_exp is 0.
      exp.fillAmount = (float)after.exp / (float)after.next_exp;
      /* 次のランクまであと・・ */
      nextRank.text = after.next_exp == 0 ? string.Empty : "次のRankまで" + (after.next_exp - after.exp);
      /* 経験値量 */
      expValue.text = "獲得 " + player.reward_exp;
      /* プレイヤーランク */
      rank.SetNum(after.rank, 0x323232FF, 0);
    }
  }
}
