/*
 * Presents a paged stamp picker. Init fills a grid of 40 stamp cells plus up to five recently used
 * ones. Clicking any cell sends that stamp through the caller's callback, moves it to the front of
 * the recent list and hides the dialog. The scroll rect's horizontal index tracks three pages, and
 * both swipes and the wrapping pager buttons keep the page indicator in sync with it.
 */
using System.Collections.Generic;
using Core;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Scenes;
using System.Linq;

namespace Core
{
  public class StampDialogView : BaseScript
  {
    [SerializeField] Button background;
    [SerializeField] List<StampCell> stampCells;
    [SerializeField] List<StampCell> recentStampCells;
    [SerializeField] List<Image> pages;
    [SerializeField] Button leftPager;
    [SerializeField] Button rightPager;
    [SerializeField] Shared.ScrollRectSnap scrollRect;
    [SerializeField] Sprite pageOn;
    [SerializeField] Sprite pageOff;

    SceneAssets assets;
    List<StampVO> stamps;
    List<StampVO> recent_stamps;
    System.Action<StampVO> onClickStamp;

    public void Init(List<StampVO> stamps, List<StampVO> recent_stamps, SceneAssets assets, System.Action<StampVO> onClickStamp, System.Action onHide = null)
    {
      // 最近使ったものが最新のものではない場合があるので、更新する
      this.stamps = stamps;
      // Each recent stamp is swapped for the matching instance in stamps, and ids missing from
      // stamps are dropped. A stamp sent from either grid is then the same object, so Distinct in
      // AddRecentStamp can remove the older entry.
      this.recent_stamps = recent_stamps.Select((recent_stamp) =>
      {
        return stamps.Find((stamp) => recent_stamp.id == stamp.id);
      }).Where((stamp) => stamp != null).ToList();
      this.assets = assets;
      this.onClickStamp = onClickStamp;

      background.SetListener(() =>
      {
        if (onHide != null)
        {
          onHide();
        }
        Hide();
      });

      scrollRect.OnUpdateHIndex = (hIndex) =>
      {
        SetPageIcon(hIndex);
      };

      scrollRect.forcePositionUpdate = true;
      scrollRect.hIndex = 0;


      SetPageIcon(scrollRect.hIndex);
      leftPager.SetListener(GoLeftPage);
      rightPager.SetListener(GoRightPage);

      UpdateSetStamps();
      UpdateRecentStamps();
    }

    void UpdateSetStamps()
    {
      // Expects at least 40 stamps and 40 cells; each iteration declares its own stamp, so every
      // closure sends its own stamp.
      for (int i = 0; i < 40; i++)
      {
        var stamp = stamps[i];
        stampCells[i].Init(assets.Find<Sprite>(stamp.path), () =>
        {
          SendStamp(stamp);
        });
      }
    }

    void UpdateRecentStamps()
    {
      // Shows at most five recent stamps and hides the unused cells; longer recent lists keep
      // their extra entries unseen.
      for (int i = 0; i < 5; i++)
      {
        if (i < recent_stamps.Count)
        {
          var stamp = recent_stamps[i];
          recentStampCells[i].Init(assets.Find<Sprite>(stamp.path), () =>
          {
            SendStamp(stamp);
          });
          recentStampCells[i].SetActive(true);
        }
        else
        {
          recentStampCells[i].SetActive(false);
        }
      }
    }

    void SendStamp(StampVO vo)
    {
      onClickStamp(vo);
      AddRecentStamp(vo);
      Hide();
    }

    void AddRecentStamp(StampVO vo)
    {
      // Inserting first and then applying Distinct keeps the first occurrence, so a re-sent stamp
      // moves to the front instead of appearing twice.
      recent_stamps.Insert(0, vo);
      recent_stamps = recent_stamps.Distinct().ToList();
      UpdateRecentStamps();
    }

    void GoLeftPage()
    {
      // Adding 2 modulo 3 steps back one page with wraparound: 0 goes to 2, and 2 goes to 1.
      scrollRect.hIndex = (scrollRect.hIndex + 2) % 3;
      scrollRect.forcePositionUpdate = true;
      SetPageIcon(scrollRect.hIndex);
    }

    void GoRightPage()
    {
      scrollRect.hIndex = (scrollRect.hIndex + 1) % 3;
      scrollRect.forcePositionUpdate = true;
      SetPageIcon(scrollRect.hIndex);
    }

    void SetPageIcon(int hIndex)
    {
      for (int i = 0; i < 3; i++)
      {
        pages[i].sprite = hIndex == i ? pageOn : pageOff;
      }
    }

    public void Show()
    {
      SetActive(true);
    }

    public void Hide()
    {
      SetActive(false);
    }
  }
}
