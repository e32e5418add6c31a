/*
 * Holds the battle options edited on a settings screen: Init copies the player's saved speed,
 * long-tap detail and auto-battle flags into local fields and wires the buttons and toggles so
 * they change only those fields. Nothing is sent until UpdateBattleSetting posts all three values
 * through the player proxy and then runs the caller's callback. Dispose clears the fields and
 * listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Proxies;

public class BattleSettingView : BaseScript
{
  [SerializeField] Button x1SpeedButton;
  [SerializeField] Button x2SpeedButton;
  [SerializeField] Toggle battleLongTapDetailToggle;
  [SerializeField] Toggle autoBattleToggle;
  PlayerSettingVO setting = null;

  PlayerProxy.BattleSpeedType speedType = default(PlayerProxy.BattleSpeedType);
  bool battleLongTapDetail = false;
  bool autoBattle = false;

  public void Init()
  {
    setting = App.core.player.player_setting;
    speedType = setting.battle_speed_type;
    battleLongTapDetail = setting.battle_long_tap_detail;
    autoBattle = setting.battle_auto_flg;
    // Only one speed button is visible at a time, and each switches to the other speed: while
    // Normal is set only x1SpeedButton shows, and clicking it selects Fastest, which then shows
    // only x2SpeedButton.
    x1SpeedButton.SetListener(() => OnClickSpeedButton(PlayerProxy.BattleSpeedType.Fastest));
    x2SpeedButton.SetListener(() => OnClickSpeedButton(PlayerProxy.BattleSpeedType.Normal));
    battleLongTapDetailToggle.isOn = battleLongTapDetail;
    battleLongTapDetailToggle.SetListener(e => battleLongTapDetail = e);
    autoBattleToggle.isOn = autoBattle;
    autoBattleToggle.SetListener(e => autoBattle = e);
    SetSpeedType();
  }

  void SetSpeedType()
  {
    // A speed value other than Normal or Fastest leaves both buttons as they were.
    switch (speedType)
    {
      case PlayerProxy.BattleSpeedType.Normal:
        x1SpeedButton.SetActive(true);
        x2SpeedButton.SetActive(false);
        break;
      case PlayerProxy.BattleSpeedType.Fastest:
        x1SpeedButton.SetActive(false);
        x2SpeedButton.SetActive(true);
        break;
    }
  }

  void OnClickSpeedButton(PlayerProxy.BattleSpeedType speedType)
  {
    this.speedType = speedType;
    SetSpeedType();
  }

  public void UpdateBattleSetting(Action onFinish)
  {
    App.proxy.player.UpdatePlayerSettingForBattle(autoBattle, speedType, battleLongTapDetail)
      .Done(() => onFinish());
  }

  public override void Dispose()
  {
    setting = null;
    speedType = default(PlayerProxy.BattleSpeedType);
    battleLongTapDetail = false;
    autoBattle = false;
    x1SpeedButton.onClick.RemoveAllListeners();
    x2SpeedButton.onClick.RemoveAllListeners();
    battleLongTapDetailToggle.onValueChanged.RemoveAllListeners();
    autoBattleToggle.onValueChanged.RemoveAllListeners();
    base.Dispose();
  }
}
