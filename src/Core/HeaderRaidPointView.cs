/*
 * Shows raid points as filled slots plus a minutes/seconds countdown to the next point, starting
 * from the player model's values. Show starts a timer coroutine unless the points already fill
 * every slot. The coroutine ticks once per real second, adds a point when the countdown runs out,
 * writes the count back to the player model and redraws. Hide stops it.
 */
using Shared;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
    /// <summary>
    /// 討伐ポイント表示View
    /// </summary>
    public class HeaderRaidPointView : BaseScript
    {
        /// <summary>
        /// The slot count is also the cap: IsMax compares the current points against it.
        /// </summary>
        [SerializeField]
        private List<Image> raidPoints;

        [SerializeField]
        private Number minutes;
        [SerializeField]
        private Number surplusRaidPoints;
        [SerializeField]
        private Number seconds;

        /// <summary>
        /// Handle of the running timer, kept so Hide can stop it; null when no timer runs.
        /// </summary>
        private Coroutine co;
        private int currentRaidPoint;
        private int currentRestSec;

        public void Init()
        {
            co = null;
        }

        /// <summary>
        /// 討伐ポイント表示をする
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);

            currentRaidPoint = App.core.player.raid_point.raid_point;
            currentRestSec = App.core.player.raid_point.sec_to_raid_point_add;
            ShowRaidPoint();

            // MAXの場合以外は動かしに行く
            if (!IsMax)
            {
                co = StartCoroutine(UpdateTimer());
            }
        }

        /// <summary>
        /// 討伐ポイント表示を隠す
        /// </summary>
        public void Hide()
        {
            if (co != null)
            {
                StopCoroutine(co);
                co = null;
            }
            gameObject.SetActive(false);
        }

        /// <summary>
        /// 討伐ポイントの自動加算タイマー
        /// </summary>
        private IEnumerator UpdateTimer()
        {
            var startTime = Time.realtimeSinceStartup;
            while (!IsMax)
            {
                // realtimeSinceStartup ignores Time.timeScale. A tick fires on the first frame at
                // least one second after the last one, and any time past the second is not carried
                // over.
                if (Time.realtimeSinceStartup - startTime < 1f)
                {
                    yield return null;
                    continue;
                }

                currentRestSec--;

                if (currentRestSec <= 0)
                {
                    currentRaidPoint++;
                    // After each added point, the countdown restarts from the full add interval.
                    currentRestSec = App.core.player.raid_point.raid_point_add_interval;
                }

                startTime = Time.realtimeSinceStartup;

                // Writing the count back keeps the player model in step with the locally counted
                // points.
                App.core.player.raid_point.raid_point = currentRaidPoint;
                ShowRaidPoint();
            }

            ShowRaidPoint();
        }

        /// <summary>
        /// 討伐ポイントに関する表示を行う
        /// </summary>
        private void ShowRaidPoint()
        {
            // タイマー表示
            if (IsMax)
            {
                minutes.SetNumStr("--");
                seconds.SetNumStr("--");
            }
            else
            {
                // For example, 125 seconds shows 2 and 5.
                minutes.SetTimerNum(currentRestSec / 60);
                seconds.SetTimerNum(currentRestSec % 60);
            }

            // 残存数
            // 上限値を超えている場合のみ表示する
            if (currentRaidPoint > AppConst.MaxRaidPoint)
            {
                // The surplus number appears only above AppConst.MaxRaidPoint, which is a separate
                // limit from the slot count.
                surplusRaidPoints.SetNum(currentRaidPoint, 0xF13333FFu);
                surplusRaidPoints.SetActive(true);
            }
            else
            {
                surplusRaidPoints.SetActive(false);
            }

            // 回数制埋め表示
            for (var i = 0; i < raidPoints.Count; i++)
            {
                // Slot i is filled when the points exceed i: 3 points over 5 slots fill slots 0, 1
                // and 2.
                var fill = raidPoints[i].gameObject.FindDeep<Image>("On");
                if (currentRaidPoint > i)
                {
                    // 埋まっている
                    fill.gameObject.SetActive(true);
                }
                else
                {
                    // 埋まっていない
                    fill.gameObject.SetActive(false);
                }
            }
        }

        // 最大値に達しているかフラグ
        private bool IsMax { get { return currentRaidPoint >= raidPoints.Count; } }
    }
}
