/*
 * Fills a scrolling list with one reward cell per reward of a battle result. Set first removes the
 * cells already in the list. It then adds the bronze reward, the silver reward only when its count
 * is above zero, and each drop, in that order. ShowReward copies the prefab under the scroll
 * content and gives it the reward's icon and count, plus a description trigger that returns that
 * same reward.
 */
using Core;
using Core.VO;
using Shared;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Scenes.BattleResult
{
  public class BattleResultItems : MonoBehaviour
  {
    [SerializeField]
    UnityEngine.UI.ScrollRect scrollRect;

    [SerializeField]
    GameObject prefab;

    public void Set(BattleResultVO vo, SceneAssets assets)
    {
      var content = scrollRect.content;

      foreach (Transform child in content.transform)
      {
        // Unity destroys objects at the end of the frame, so the old cells still exist while the
        // new ones are being added.
        GameObject.Destroy(child.gameObject);
      }

      ShowReward(vo.bronze, assets);

      if (vo.silver.num > 0)
      {
        ShowReward(vo.silver, assets);
      }

      foreach (var drop in vo.drops)
      {
        ShowReward(drop, assets);
      }
    }

    void ShowReward(RewardVO reward, SceneAssets assets)
    {
      var content = scrollRect.content;

      // RewardCellViewの生成
      var rewardGO = Instantiate(prefab);
      var cell = rewardGO.GetComponent<Core.RewardCellView> ();
      cell.transform.SetParent(content.transform, false);
      
      // 各種表示
      var icon = assets.Find<Sprite>(reward.icon_path);
      cell.Init(reward, icon);
      cell.Show();
      cell.ShowBg();
      cell.ShowFrame();
      cell.ShowNumber(reward.num, true);
      cell.descriptionTrigger.sceneAssets = assets;
      // The lambda captures this call's reward, so each cell's trigger returns its own reward.
      cell.descriptionTrigger.delegeteReward = () => reward;
    }
  }
}
