/*
 * Drives a modal where the user either makes a dungeon public or picks chat groups to notify. One
 * Init overload serves the pre-entry modal, with the public toggle on and the change button
 * hidden. The other loads an existing DungeonEntryVO, shows the button and syncs the toggles
 * through UpdateSettings. Both rebuild one ChatGroupCheckCell per chat group and give each cell
 * the sentChatGroupIds list, which SetInteractableChatGroups passes back in. The change button's
 * handler reads the toggles and the checked cells, then calls the makePublic or notify callback
 * given to Init.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core.VO;
using UnityEngine;
using UnityEngine.UI;
using Core;

namespace Scenes.DungeonEntry
{
  /// <summary>
  /// チャットグループに入室するよう促す設定をするビュー
  /// </summary>
  public class DungeonEntrySettingView : BaseScript
  {
    #region serialize fields

    [SerializeField] Button background;     // 背景(タップしたら閉じる)
    [SerializeField] Toggle publicToggle;   // 公開設定にするかどうか
    [SerializeField] Toggle privateToggle;  // 限定公開設定にするかどうか
    [SerializeField] ScrollRect chatGroupList;  // 入室させるチャットグループ一覧
    [SerializeField] GameObject chatGroupCheckCell; // チャットグループのセル
    [SerializeField] Button settingChangeButton;    // 設定変更ボタン

    #endregion // serialize fields

    #region public methods

    /// <summary>
    /// 初期化(ダンジョンの入室モーダルの時)
    /// </summary>
    /// <param name="dungeon">対象のダンジョン</param>
    /// <param name="chatGroups">対象ダンジョンに所属するチャットグループ</param>
    /// <param name="makePublic">公開する時に行う処理</param>
    /// <param name="notifyChatGroups">人を呼ぶときに行う処理</param>
    public void Init(DungeonVO dungeon, List<DungeonEntryChatGroupVO> chatGroups, Action makePublic, Action<List<int>> notifyChatGroups)
    {
      // Only the callbacks are replaced here; entry keeps whatever an earlier Init stored, and is
      // null if none did.
      this.makePublic = makePublic;
      this.notifyChatGroupIds = notifyChatGroups;

      // A fresh empty list, so in this mode no group counts as already notified.
      sentChatGroupIds = new List<int>();

      // ステータスの更新(初期値)
      publicToggle.isOn = true;
      privateToggle.isOn = false;

      // トグルのリスナ設定
      publicToggle.SetListener(enabled =>
      {
        // ステータスを変更
        SetInteractableChatGroups(!enabled);
      });


      // トグルのリスナー設定
      privateToggle.SetListener(enabled =>
      {
        // ステータスを変更
        SetInteractableChatGroups(enabled);
      });

      // 所属するチャットグループを表示する
      var content = chatGroupList.content.gameObject;

      // Clears both the old cell objects and the cell list, so repeated Init calls do not stack
      // cells.
      content.RemoveAll();
      cells.Clear();

      foreach (var chatGroup in chatGroups)
      {
        var cell = content.AddPrefab<ChatGroupCheckCell>(chatGroupCheckCell);

        //　所属するグループは好きなタイミングで入室できる
        cell.Init(chatGroup, sentChatGroupIds);

        // セルを保存しておく
        cells.Add(cell);
      }

      // Matches the public default set above, under which no chat group can be checked.
      SetInteractableChatGroups(false);

      // 設定変更ボタンは使わない(表示もしない)
      settingChangeButton.SetListener(OnClickSettingChangeButton);
      // This overload puts no listener on background, so ActivateSettingChangeButton is what later
      // wires closing and shows the button.
      settingChangeButton.SetActive(false);
    }

    /// <summary>
    /// 初期化(ダンジョンに入ってからの時)
    /// </summary>
    /// <param name="entry">入室設定に関する情報</param>
    /// <param name="makePublic">公開する時に行う処理</param>
    /// <param name="notifyChatGroups">チャットグループを呼ぶ時に行う処理</param>
    public void Init(DungeonEntryVO entry, Action makePublic, Action<List<int>> notifyChatGroups)
    {
      this.entry = entry;
      this.makePublic = makePublic;
      this.notifyChatGroupIds = notifyChatGroups;
      background.SetListener(Hide);

      publicToggle.SetListener(enabled =>
      {
        SetInteractableChatGroups(!enabled);
      });

      privateToggle.SetListener(enabled =>
      {
        SetInteractableChatGroups(enabled);
      });

      // This is the entry's own list object, not a copy, so the AddRange in
      // OnClickSettingChangeButton also grows entry.sent_chat_group_ids.
      sentChatGroupIds = entry.sent_chat_group_ids;

      // 所属するチャットグループを表示する
      var content = chatGroupList.content.gameObject;

      content.RemoveAll();
      cells.Clear();

      foreach (var chatGroup in entry.chat_groups)
      {
        var cell = content.AddPrefab<ChatGroupCheckCell>(chatGroupCheckCell);

        //　所属するグループは好きなタイミングで入室できる
        cell.Init(chatGroup, sentChatGroupIds);

        // セルを保存しておく
        cells.Add(cell);
      }

      // Runs after the cells exist so that a public entry can lock their checkboxes; toggle values
      // changed inside it fire the listeners set above.
      UpdateSettings(entry);

      settingChangeButton.SetListener(OnClickSettingChangeButton);
      settingChangeButton.SetActive(true);
    }

    /// <summary>
    /// 設定を更新する
    /// </summary>
    /// <param name="entry">更新情報</param>
    public void UpdateSettings(DungeonEntryVO entry)
    {
      this.entry = entry;

      // 入室設定更新
      publicToggle.isOn = entry.public_flg;
      // The two toggles are kept opposite; isPublic later reads only publicToggle.
      privateToggle.isOn = !entry.public_flg;

      // 公開済みなら限定公開には戻せなくする
      if (entry.public_flg)
      {
        // Nothing in this view re-enables these controls, so once a public entry is applied they
        // stay locked.
        privateToggle.interactable = false;
        settingChangeButton.SetInteractable(false);

        SetInteractableChatGroups(false);
      }
    }

    /// <summary>
    /// 設定変更ボタン
    /// </summary>
    void OnClickSettingChangeButton()
    {
      // パブリック関連の設定変更
      if ((entry == null || !entry.public_flg) && isPublic)
      {
        // Taken only when the dungeon is not yet public (or no entry was given) and the public
        // toggle is on; e.g. after the first Init with its defaults, a tap here calls makePublic.
        makePublic();
      }
      else if (entry == null || !entry.public_flg)
      {
        //　後続の呼び出しでチャットグループ一覧を更新するためには送ったチャットグループをあらかじめセットしておく必要がある
        notifyChatGroupIds(selectedChatGroupIds);
        // selectedChatGroupIds is recomputed from the cells on each read; with groups 3 and 7
        // checked, notify receives [3, 7] and the same ids are appended here.
        sentChatGroupIds.AddRange(selectedChatGroupIds);
        // Every cell is then re-enabled and handed the grown sent list.
        SetInteractableChatGroups(true);
      }

      //　閉じる
      Hide();
    }

    #endregion // public methods

    #region private methods

    /// <summary>
    /// チャットグループのチェックボックスの操作可否を更新する
    /// </summary>
    void SetInteractableChatGroups(bool enabled)
    {
      foreach (var cell in cells)
      {
        // Each cell gets the shared sent id list with the flag; with no cells this does nothing.
        cell.UpdateCheckBox(enabled, sentChatGroupIds);
      }
    }

    #endregion // private methods

    /// <summary>
    /// パブリック状態か
    /// </summary>
    /// <returns><c>true</c>, if public was ised, <c>false</c> otherwise.</returns>
    public bool isPublic
    {
      get
      {
        // Reflects the toggle on screen, not entry.public_flg.
        return publicToggle.isOn;
      }
    }

    /// <summary>
    /// 選択されているチャットグループを返す
    /// </summary>
    public List<int> selectedChatGroupIds
    {
      // Ids of every checked cell, in cell order; an empty list when none is checked.
      get { return cells.Where(cell => cell.isSelected).Select(cell => cell.vo.id).ToList(); }
    }

    /// <summary>
    /// 設定変更ボタンを表示する
    /// </summary>
    public void ActivateSettingChangeButton()
    {
      // Besides the second Init, this is the only place that makes a background tap close the
      // view.
      background.SetListener(Hide);

      // 設定変更ボタンの表示
      settingChangeButton.SetActive(true);
    }


    DungeonEntryVO entry = null;      // 入室設定
    Action makePublic = null;         // 公開する時に行う処理
    Action<List<int>> notifyChatGroupIds = null; // チャットグループを呼ぶ時に行う処理
    /// <summary>
    /// Reused across Init calls, and cleared and refilled each time.
    /// </summary>
    List<ChatGroupCheckCell> cells = new List<ChatGroupCheckCell>();
    /// <summary>
    /// Null until one of the Init overloads runs.
    /// </summary>
    List<int> sentChatGroupIds = null;
    #region show / hide

    public void Show() { SetActive(true); }
    public void Hide() { SetActive(false); }

    #endregion // show / hide
  }
}
