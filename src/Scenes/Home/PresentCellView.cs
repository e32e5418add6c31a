/*
 * Renders one present row for a table view: UpdateContent fills the subject, body and a single
 * reward icon from the PresentInfo. It then either enables the receive button, which hands the
 * present to the callback supplied with the row data, or shows the received date for presents
 * already in history. PresentInfo carries the present, the scene assets used to look up the icon
 * sprite, and that callback.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using Shared;
using Core;
using Core.VO;

namespace Scenes.Home
{
  // プレゼントデータから表示物を生成するビュー
  public class PresentCellView : TableViewCell<PresentInfo>
  {
    // 件名
    [SerializeField] Text title;
    [SerializeField] GameObject rewardCellRoot;
    [SerializeField] GameObject rewardCellPrefab;
    // 本文
    [SerializeField] Text body;
    // 受取ボタン（ボタンを押すと受取処理が行われる）
    [SerializeField] Button button;
    // 受取日（受取済みのプレゼントを表示する時に使用）
    [SerializeField] Text receivedAt;

    // 表示内容を更新する（tableView方式の時はCell再利用時にも呼ばれます）
    public override void UpdateContent(PresentInfo itemData)
    {
      var present = itemData.present; // プレゼントオブジェクトの受け渡しを簡単にする為、このクラスが扱うデータはプレゼントオブジェクトにする

      title.text = present.title;
      body.text = present.body;
      ShowIcon(itemData);

      if (!present.IsHistory) // 受取済みではないときアイテム受取を行えるようにする
      {
        button.SetListener(() =>
        {
          itemData.callback(present); // 報酬受取処理に対応するコールバック
        });
        button.SetActive(true);
      }
      else // 受取済みの時に受取日を表示する
      {
        receivedAt.text = present.received_at;
      }
    }

    void ShowIcon(PresentInfo itemData)
    {
      var reward = itemData.present.reward;
      // The sprite comes from the already loaded scene assets, keyed by the reward's icon_path;
      // nothing is loaded here.
      var sprite = itemData.assets.Find<Sprite>(reward.icon_path);

      // Emptying the root before adding from the prefab keeps one reward cell per row when
      // UpdateContent runs again for a reused cell.
      rewardCellRoot.RemoveAll();
      var rewardCellView = rewardCellRoot.AddPrefab<RewardCellView>(rewardCellPrefab);
      rewardCellView.Init(reward, sprite);

      rewardCellView.ShowNumber(reward.num);
      rewardCellView.ShowBg();
      rewardCellView.ShowFrame();
      rewardCellView.Show();
    }
  }

  public class PresentInfo
  {
    public PresentVO present;
    public SceneAssets assets;
    public Action<PresentVO> callback;
    public PresentInfo(SceneAssets assets, PresentVO present, Action<PresentVO> callback = null)
    {
      this.assets = assets;
      this.present = present;
      this.callback = callback;
    }
  }
}
