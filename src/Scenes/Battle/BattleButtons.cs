/*
 * Drives the battle HUD buttons. It gates the decide and special buttons as init, draw and
 * next-unit messages arrive, and it sets the game speed through Time.timeScale while swapping the
 * speed and auto sprites. It also shows the end button after the result cut-in and runs an
 * on-screen countdown. Speed and auto changes are reported through UpdateBattleSetting on the main
 * menu of the BattleMenu on the same GameObject. The countdown ticks in Update with unscaled time,
 * so it counts real seconds whatever speed is set.
 */
using System;
using Core;
using Core.Battle;
using Core.Battle.Message;
using Core.VO;
using Proxies;
using UnityEngine;
using UnityEngine.UI;
using BattleSpeedType = Proxies.PlayerProxy.BattleSpeedType;

namespace Scenes.Battle
{
    public class BattleButtons : MonoBehaviour
    {
        public Button menu;
        public Button auto;
        public Button speed;
        public BattleDecideButton decide;
        public Button stamp;
        public Button end;
        public BattleSp sp;
        public Shared.Number countDown;

        [SerializeField]
        private Sprite autoOn;
        [SerializeField]
        private Sprite autoOff;
        [SerializeField]
        private Sprite speed1;
        [SerializeField]
        private Sprite speed2;

        /// <summary>
        /// Seconds left on the countdown; Update hides the number once this reaches zero or below.
        /// </summary>
        private float count = 0f;

        /// <summary>
        /// At init the decide button and the special button start disabled until units are drawn.
        /// </summary>
        public void ReceivedInitInfo()
        {
            decide.interactable = false;
            sp.DisableButton();
        }

        /// <summary>
        /// Shows the decide button. The special button is locked when the flag is set; otherwise it
        /// is enabled only if BattleSp finds it applies.
        /// </summary>
        public void ReceivedDrawUnitsInfo(bool sp_disable)
        {
            if (sp_disable)
            {
                sp.SpDisableButton();
            }
            else
            {
                sp.EnableButtonIfNeeded();
            }
            decide.SetActive(true);
        }

        public void ReceivedNextUnitsInfo()
        {
            decide.interactable = false;
            decide.SetActive(false);
            sp.DisableButton();
        }

        /// <summary>
        /// Raid battles lock the speed button and always run at the fastest speed. Other battles
        /// start from the player's saved speed and let the button toggle it.
        /// </summary>
        public void Init(BattleStartVO vo)
        {
            BattleSpeedType speedType;

            if (vo.IsRaid)
            {
                speed.SetInteractable(false);
                speedType = BattleSpeedType.Fastest;
            }
            else
            {
                speed.SetListener(OnClickSpeed);
                speedType = App.core.player.player_setting.battle_speed_type;
            }

            ChangeBattleSpeed(speedType);
        }

        /// <summary>
        /// The button stays non-interactable until UpdateBattleSetting calls back, so a second tap
        /// cannot start another toggle while the first is pending. Normal switches to Fastest and
        /// Fastest switches to Normal; any other value changes nothing here.
        /// </summary>
        private void OnClickSpeed()
        {
            speed.SetInteractable(false);
            switch (App.core.player.player_setting.battle_speed_type)
            {
                case BattleSpeedType.Normal:
                    var nextSpeedType = BattleSpeedType.Fastest;
                    ChangeBattleSpeed(nextSpeedType);
                    break;
                case BattleSpeedType.Fastest:
                    nextSpeedType = BattleSpeedType.Normal;
                    ChangeBattleSpeed(nextSpeedType);
                    break;
            }

            GetComponent<BattleMenu>().mainMenu.UpdateBattleSetting(() => speed.SetInteractable(true));
        }

        private void ChangeBattleSpeed(BattleSpeedType speedType)
        {
            Time.timeScale = GetTimeScale(speedType);
            switch (speedType)
            {
                case BattleSpeedType.Normal:
                    speed.GetComponent<Image>().sprite = speed1;
                    break;
                case BattleSpeedType.Fastest:
                    speed.GetComponent<Image>().sprite = speed2;
                    break;
            }
        }

        /// <summary>
        /// Maps a speed to a time scale: Normal gives 1.18, Fastest gives 2, and any other value
        /// falls back to 1.18.
        /// </summary>
        public static float GetTimeScale(BattleSpeedType speedType)
        {
            switch (speedType)
            {
                case BattleSpeedType.Normal:
                    return 1.18f;
                case BattleSpeedType.Fastest:
                    return 2f;
                default:
                    return 1.18f;
            }
        }

        public bool auto_flg { get; private set; } = false;


        /// <summary>
        /// Updates the icon and the flag, then calls UpdateBattleSetting only when the new value
        /// differs from the player's stored battle_auto_flg.
        /// </summary>
        public void SetAutoFlg(bool auto_flg)
        {
            auto.GetComponent<Image>().sprite = auto_flg ? autoOn : autoOff;
            this.auto_flg = auto_flg;
            Debug.Log("App.core.player.player_setting.battle_auto_flg:" + App.core.player.player_setting.battle_auto_flg);

            if (this.auto_flg != App.core.player.player_setting.battle_auto_flg)
            {
                GetComponent<BattleMenu>().mainMenu.UpdateBattleSetting(null);
            }
        }

        /// <summary>
        /// A winner goes straight to the callback. A loser has to press the end button, which makes
        /// itself non-interactable before calling back, so later taps are blocked. The end button
        /// is shown either way.
        /// </summary>
        public void OnBattleResultCutInFinish(BattleResultInfo resultInfo, Action<BattleResultInfo> callback)
        {
            if (resultInfo.isWinner)
            {
                callback(resultInfo);
            }
            else
            {
                end.SetListener(() =>
                    {
                        end.interactable = false;
                        callback(resultInfo);
                    }
                );
            }

            end.SetActive(true);
        }

        /// <summary>
        /// Stores the duration as a float so Update can subtract fractional frame times. The
        /// display truncates: 10 shows 10, and after 0.4 s the count is 9.6 and shows 9.
        /// </summary>
        public void SetCountDown(int duration)
        {
            count = duration;
            countDown.SetNum((int)count, Shared.Number.yellow);
            countDown.gameObject.SetActive(true);            
        }

        /// <summary>
        /// Zeroing the count stops Update from ticking; the decide button is hidden together with
        /// the number.
        /// </summary>
        public void HideCountDown()
        {
            count = 0;
            countDown.gameObject.SetActive(false);
            decide.SetActive(false);
        }

        void Update()
        {
            if (count > 0)
            {
                // Unscaled delta keeps the countdown in real seconds even at a time scale of 2.
                count -= Time.unscaledDeltaTime;
                countDown.SetNum((int)count, Shared.Number.yellow);
            }
            else if (countDown.isActiveAndEnabled)
            {
                // Hides the number once the count has run out, including when it ends below zero.
                countDown.gameObject.SetActive(false);
            }
        }
    }
}
