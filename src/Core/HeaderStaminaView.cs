/*
 * Shows stamina as a number over its maximum, with a fill bar and a minutes/seconds countdown to
 * the next point, all taken from the player model. Show starts a timer that ticks once per real
 * second, unless stamina is already at the maximum. Each expiry adds one point, resets the
 * countdown to the add interval and writes the value back to the player model. Hide stops the
 * timer.
 */
using Shared;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Core
{
    /// <summary>
    /// スタミナ表示View
    /// </summary>
    public class HeaderStaminaView : BaseScript
    {
        [SerializeField]
        private Image bar;

        [SerializeField]
        private Number minutes;
        [SerializeField]
        private Number seconds;
        [SerializeField]
        private Number stamina;
        [SerializeField]
        private Number maxStamina;

        /// <summary>
        /// Timer handle kept for Hide; null when no timer runs.
        /// </summary>
        private Coroutine co;
        private int currentStamina;
        private int currentRestSec;

        public void Init()
        {
            co = null;
        }

        /// <summary>
        /// スタミナ表示をする
        /// </summary>
        public void Show()
        {
            gameObject.SetActive(true);

            currentStamina = App.core.player.stamina.stamina;
            currentRestSec = App.core.player.stamina.sec_to_stamina_add;

            ShowStamina();

            // MAXの場合以外は動かしに行く
            if (!IsMax)
            {
                co = StartCoroutine(UpdateTimer());
            }
        }

        /// <summary>
        /// スタミナ表示を隠す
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
        /// スタミナの自動加算タイマー
        /// </summary>
        private IEnumerator UpdateTimer()
        {
            var startTime = Time.realtimeSinceStartup;
            // The loop ends once stamina reaches max_stamina; the last redraw then shows a full
            // bar and dashes.
            while (!IsMax)
            {
                if (Time.realtimeSinceStartup - startTime < 1f)
                {
                    yield return null;
                    continue;
                }

                currentRestSec--;

                if (currentRestSec <= 0)
                {
                    currentStamina++;
                    currentRestSec = App.core.player.stamina.stamina_add_interval;
                }

                startTime = Time.realtimeSinceStartup;

                App.core.player.stamina.stamina = currentStamina;
                ShowStamina();
            }

            ShowStamina();
        }

        /// <summary>
        /// Stamina表示を行う
        /// </summary>
        private void ShowStamina()
        {
            // max_stamina is read live from the player model on every redraw, and IsMax reads it
            // the same way.
            maxStamina.SetNum(App.core.player.stamina.max_stamina);

            if (IsMax)
            {
                bar.fillAmount = 1.0f;
                // At or above the maximum the bar is pinned full and the number uses the highlight
                // color, even when stamina exceeds the maximum.
                stamina.SetNum(currentStamina, 0xF18833FFu);

                minutes.SetNumStr("--");
                seconds.SetNumStr("--");
            }
            else
            {
                // The fill is current over maximum, for example 30 of 60 gives 0.5.
                bar.fillAmount = (float)currentStamina / (float)App.core.player.stamina.max_stamina;
                stamina.SetNum(currentStamina);

                minutes.SetTimerNum(currentRestSec / 60);
                seconds.SetTimerNum(currentRestSec % 60);
            }
        }

        // 最大値に達しているかフラグ
        private bool IsMax { get { return currentStamina >= App.core.player.stamina.max_stamina; } }
    }
}
