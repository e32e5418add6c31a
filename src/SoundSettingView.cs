/*
 * Edits four volumes, master, BGM, sound effects and voice, each with a scrollbar and a mute
 * toggle. Init loads the saved levels into local fields and controls. Every change is applied
 * right away through CriUtil.SetVolume so the player hears it, while the saved player setting is
 * left unchanged until UpdateVolume sends the four current values and then runs the callback.
 * Dispose resets the fields and removes the control listeners.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

using Core;
using Core.VO;

using Jalriren.Cri;

public class SoundSettingView : BaseScript
{
  [SerializeField] Scrollbar masterScrollbar;
  [SerializeField] Toggle masterMuteButton;

  [SerializeField] Scrollbar bgmScrollbar;
  [SerializeField] Toggle bgmMuteButton;

  [SerializeField] Scrollbar seScrollbar;
  [SerializeField] Toggle seMuteButton;

  [SerializeField] Scrollbar voiceScrollbar;
  [SerializeField] Toggle voiceMuteButton;

  PlayerSettingVO setting = null;

  float master = 0;
  float bgm = 0;
  float se = 0;
  float voice = 0;

  public void Init()
  {
    setting = App.core.player.player_setting;

    master = setting.sound_master_volume;
    // A saved level of 0 starts the toggle off and the scrollbar locked.
    masterMuteButton.isOn = master > 0;
    masterMuteButton.SetListener(OnClickMasterMuteButton);
    masterScrollbar.value = master;
    masterScrollbar.interactable = masterMuteButton.isOn;
    // Listeners are attached after the initial value is set, so loading the saved level does not
    // trigger a change handler.
    masterScrollbar.onValueChanged.AddListener(v => SetMasterVolume(v));

    bgm = setting.sound_bgm_volume;
    bgmMuteButton.isOn = bgm > 0;
    bgmMuteButton.SetListener(OnClickBGMMuteButton);
    bgmScrollbar.value = bgm;
    bgmScrollbar.interactable = bgmMuteButton.isOn;
    bgmScrollbar.onValueChanged.AddListener(v => SetBGMVolume(v));

    se = setting.sound_se_volume;
    seMuteButton.isOn = se > 0;
    seMuteButton.SetListener(OnClickSEMuteButton);
    seScrollbar.value = se;
    seScrollbar.interactable = seMuteButton.isOn;
    seScrollbar.onValueChanged.AddListener(v => SetSEVolume(v));

    voice = setting.sound_voice_volume;
    voiceMuteButton.isOn = voice > 0;
    voiceMuteButton.SetListener(OnClickVoiceMuteButton);
    voiceScrollbar.value = voice;
    voiceScrollbar.interactable = voiceMuteButton.isOn;
    voiceScrollbar.onValueChanged.AddListener(v => SetVoiceVolume(v));

    SetVolume();
  }

  void SetMasterVolume(float v)
  {
    master = v;
    SetVolume();
  }

  void OnClickMasterMuteButton(bool check)
  {
    if (check)
    {
      masterScrollbar.interactable = true;
      // Unmuting restores the saved level rather than the last dragged one: with a saved 0.8
      // dragged to 0.3, muting and then unmuting gives 0.8, and a saved 0 stays at 0 with the
      // scrollbar unlocked.
      master = setting.sound_master_volume;
    }
    else
    {
      masterScrollbar.interactable = false;
      master = 0;
    }
    // Setting the scrollbar value also fires its change listener when the value differs, which
    // stores the same number and applies the volume once more.
    masterScrollbar.value = master;
    SetVolume();
  }

  void SetBGMVolume(float v)
  {
    bgm = v;
    SetVolume();
  }

  void OnClickBGMMuteButton(bool check)
  {
    if (check)
    {
      bgmScrollbar.interactable = true;
      bgm = setting.sound_bgm_volume;
    }
    else
    {
      bgmScrollbar.interactable = false;
      bgm = 0;
    }
    bgmScrollbar.value = bgm;
    SetVolume();
  }

  void SetSEVolume(float v)
  {
    se = v;
    SetVolume();
  }

  void OnClickSEMuteButton(bool check)
  {
    if (check)
    {
      seScrollbar.interactable = true;
      se = setting.sound_se_volume;
    }
    else
    {
      seScrollbar.interactable = false;
      se = 0;
    }
    seScrollbar.value = se;
    SetVolume();
  }

  void SetVoiceVolume(float v)
  {
    voice = v;
    SetVolume();
  }

  void OnClickVoiceMuteButton(bool check)
  {
    if (check)
    {
      voiceScrollbar.interactable = true;
      voice = setting.sound_voice_volume;
    }
    else
    {
      voiceScrollbar.interactable = false;
      voice = 0;
    }
    voiceScrollbar.value = voice;
    SetVolume();
  }

  public void SetVolume()
  {
    // Called after every change so the current levels, with muted channels at 0, take effect
    // immediately.
    CriUtil.SetVolume(master, bgm, se, voice);
  }

  public void UpdateVolume(Action onFinish)
  {
    // Only these four local values are sent; onFinish runs in the request's Done callback.
    App.proxy.player.UpdateSoundVolume(master, bgm, se, voice)
      .Done(() => onFinish());
  }

  public override void Dispose()
  {
    setting = null;
    master = 0;
    bgm = 0;
    se = 0;
    voice = 0;
    masterScrollbar.onValueChanged.RemoveAllListeners();
    masterMuteButton.onValueChanged.RemoveAllListeners();
    bgmScrollbar.onValueChanged.RemoveAllListeners();
    bgmMuteButton.onValueChanged.RemoveAllListeners();
    seScrollbar.onValueChanged.RemoveAllListeners();
    seMuteButton.onValueChanged.RemoveAllListeners();
    voiceScrollbar.onValueChanged.RemoveAllListeners();
    voiceMuteButton.onValueChanged.RemoveAllListeners();
    base.Dispose();
  }
}
