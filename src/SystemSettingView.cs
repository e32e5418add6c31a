/*
 * Combines the sound and battle setting panels: Init initialises both, and UpdateSetting saves the
 * sound volumes first, then the battle options, then calls onFinish.
 */
using System;
using UnityEngine;

using Core;

public class SystemSettingView : BaseScript
{
  [SerializeField] SoundSettingView soundSettingView;
  [SerializeField] BattleSettingView battleSettingView;

  public void Init()
  {
    soundSettingView.Init();
    battleSettingView.Init();
  }

  public void UpdateSetting(Action onFinish)
  {
    soundSettingView.UpdateVolume(() =>
    {
      battleSettingView.UpdateBattleSetting(() =>
      {
        onFinish();
      });
    });
  }

  public override void Dispose()
  {
    soundSettingView.Dispose();
    base.Dispose();
  }
}
