/*
 * Runs the chat screen. It fetches the group list, subscribes one Faye channel per group into a
 * shared Notifier queue, loads title icon and stamp sprites, and then wires up the controls in
 * Init. Update drains the queue each frame, and Dispatch applies each push by its type to the
 * matching group in chatGroups. Selecting a group marks it read, fetches its messages, loads any
 * missing title icons and then fills the message view. titleIconNames remembers requested icon
 * paths so each is loaded once, and Clear unsubscribes every recorded channel on fade-out or
 * dispose.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using System;
using System.Linq;
using System.Collections;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using Core;
using Core.VO;
using Core.Faye.Message;
using Faye;

namespace Scenes.Chat
{
  public class ChatScene : BaseScene
  {
    [SerializeField] private Button groupDetailButton;
    [SerializeField] private Button stampSelectButton;
    [SerializeField] private Button inputField;
    [SerializeField] private WebGLNativeInputField webGLInputField;
    [SerializeField] private Text inputText;
    [SerializeField] private Button messageSubmitButton;
    [SerializeField] private StampDialogView stampDialogView;
    [SerializeField] private ChatGroupView chatGroupView;
    [SerializeField] private ChatMessagesView messageView;
    [SerializeField] private GroupDetailView detailView;
    /// <summary>
    /// Holds the icon paths already requested from the title_icon bundle. BuildAssetNames fills it,
    /// and it is extended before each later load.
    /// </summary>
    private List<string> titleIconNames;
    /// <summary>
    /// Records the ids of groups whose channels are subscribed, so Clear can unsubscribe all of
    /// them.
    /// </summary>
    private List<int> subscribedChatGroupIds = new List<int>();
    [HideInInspector] public CriAtomSource cri { get; private set; }
    private List<ChatGroupVO> chatGroups = new List<ChatGroupVO>();
    private List<ChatGroupMemberVO> friends;
    private int maxChatGroupNum;
    private int maxMemberNum;
    /// <summary>
    /// 0 means no group is selected. A nonzero value set before Init makes Init open that group if
    /// it is in the list.
    /// </summary>
    [HideInInspector] public int selectedGroupId;
    private ChatGroupVO selectedGroup;
    private const string PageTitle = "チャット";
    private const string PageDescription = "";
    private TouchScreenKeyboard keyboard;
    /// <summary>
    /// Subscription callbacks enqueue pushes here, and Update dequeues them on the main loop.
    /// </summary>
    private Notifier notifier = new Notifier();
    /// <summary>
    /// Also compared against inputText, to tell the placeholder apart from typed text.
    /// </summary>
    private const string placeHolder = "タップして入力";

    public static void Load()
    {
      App.layer.modal.ShowLoading(1.4f);
      // The list response goes straight to LoadWithVO, which loads the scene.
      App.proxy.chat.ChatGroupList().Done(LoadWithVO).Catch(BaseScene.ShowError);
    }

    public static void LoadWithVO(ChatGroupListVO vo)
    {
      // Channels are subscribed before assets load, so pushes queue up in notifier. Until Init
      // fills chatGroups, Dispatch finds no group for them and drops them.
      LoadScene("Chat", (BaseScene baseScene) => {
        var scene = baseScene as ChatScene;
        foreach(var chatGroup in vo.chat_groups) {
          scene.Subscribe(chatGroup.id, scene.notifier);
          scene.subscribedChatGroupIds.Add(chatGroup.id);
        }
        scene.LoadAssets(vo);
      }, SceneMode.RemoveAllScenes);
    }

    public void LoadAssets(ChatGroupListVO vo)
    {
      StartCoroutine(LoadAssetsInternal(vo));
    }

    IEnumerator LoadAssetsInternal(ChatGroupListVO vo)
    {
      // Both bundles finish loading before Init runs, so the views can use the sprites.
      yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.title_icon, BuildAssetNames(vo), typeof(Sprite));
      yield return sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.stamp, vo.all_stamps.Select(s => s.path).ToList(), typeof(Sprite));
      Init(vo);
    }

    public void Init(ChatGroupListVO vo)
    {
      SetCommonCamera();
      // Init runs again after Resume, and this null check keeps a single sound source.
      if (cri == null) {
        cri = gameObject.AddComponent<CriAtomSource>();
        cri.cueSheet = "se_system";
        cri.playOnStart = false;
        cri.loop = false;
      }
      this.chatGroups = vo.chat_groups;
      this.maxChatGroupNum = vo.max_chat_group_num;
      this.maxMemberNum = vo.max_member_num;
      this.friends = vo.friends;
      messageSubmitButton.SetInteractable(false);
      // On WebGL the native field is shown but stays disabled until a group is selected. The
      // submit button follows whether its text is empty.
      if (Application.platform == RuntimePlatform.WebGLPlayer) {
        inputField.SetActive(false);
        webGLInputField.text = string.Empty;
        webGLInputField.enabled = false;
        webGLInputField.SetActive(true);
        webGLInputField.maxLength = 200;
        webGLInputField.m_DialogType = WebGLNativeInputField.EDialogType.Chat;
        webGLInputField.onValueChanged.RemoveAllListeners();
        webGLInputField.onValueChanged.AddListener((string str) => {
          messageSubmitButton.SetInteractable(webGLInputField.text != string.Empty);
        });
      } else {
        // On other platforms inputField is a button that opens the touch keyboard. It stays
        // disabled until a group is selected.
        inputField.enabled = false;
        inputField.SetListener(OnClickInputField);
      }
      messageSubmitButton.SetListener(OnClickSubmitButton);
      stampDialogView.Init(vo.stamps, vo.recent_stamps, sceneAssets, SendStamp, null);
      stampSelectButton.SetInteractable(false);
      stampSelectButton.SetListener(stampDialogView.Show);
      groupDetailButton.SetListener(ShowDetailView);
      chatGroupView.Init(vo);
      // On the first visit, the group selection or fade-in waits until the help view is closed.
      if (!App.core.player.HasVisited(AppConst.SceneType.Chat)) {
        App.layer.tutorial.ShowHelpView(AppConst.SceneType.Chat, () => {
          if (selectedGroupId != 0 && chatGroups.Find(chatGroup => chatGroup.id == selectedGroupId) != null) {
            SelectChatGroup(selectedGroupId);
          } else {
            StartCoroutine(FadeIn());
          }
        });
      } else if (selectedGroupId != 0 && chatGroups.Find(chatGroup => chatGroup.id == selectedGroupId) != null) {
        SelectChatGroup(selectedGroupId);
      } else {
        StartCoroutine(FadeIn());
      }
    }

    private Subscription Subscribe(int chat_group_id, Notifier notifier)
    {
      return App.proxy.faye.client.Subscribe(ChannelName(chat_group_id), notifier.Enqueue);
    }

    private void Unsubscribe(int chat_group_id)
    {
      App.proxy.faye.client.Unsubscribe(ChannelName(chat_group_id), (_) => {});
    }

    public override void Dispose()
    {
      Clear();
      base.Dispose();
    }

    protected override void Update()
    {
      // While the keyboard is open, its text is copied into inputText each frame, and submit is
      // enabled only for non-empty text.
      if (keyboard != null && !keyboard.done) {
        inputText.text = keyboard.text;
        messageSubmitButton.SetInteractable(keyboard.text != string.Empty);
      }
      if (notifier == null) {
        return;
      }
      var msg = notifier.Dequeue();
      // Every queued message is drained in a single frame, and each one is handled by its own
      // coroutine.
      while (msg != null) {
        StartCoroutine(Dispatch(msg));
        msg = notifier.Dequeue();
      }
    }

    IEnumerator Dispatch(LitJson.JsonData msg)
    {
      var data = msg["data"];
      var channel = (string)msg["channel"];
      var type = (string)data["type"];
      // The payload is passed on as JSON text, with its escaping kept, to be deserialized.
      var json = data.ToJson();
      // Pushes are matched to a group by channel name. A push for a group not in chatGroups is
      // ignored.
      var chatGroup = chatGroups.Find(cg => ChannelName(cg.id) == channel);
      if (chatGroup == null) {
        yield break;
      }
      switch (type) {
        case "message":
          var message = json.From<ChatMessage>();
          // For the open group, the message is shown once its sender's title icon is ready. It is
          // inserted at index 0 because the group's list is newest first. For other groups, the
          // group is only flagged unread.
          if (channel == ChannelName(selectedGroupId)) {
            LoadTitleIcon(message.chat_message.player.title, () => {
                chatGroup.chat_messages.Insert(0, message.chat_message);
                messageView.AddMessage(message.chat_message);
            });
          } else {
            chatGroup.unread_flg = true;
            chatGroupView.UpdateChatGroup(chatGroups);
          }
          // A cue plays for every message, whether or not its group is open.
          cri.Play(10);
          break;
        case "change_name":
          var chatChangeName = json.From<ChatChangeName>();
          chatGroup.name = chatChangeName.name;
          chatGroupView.UpdateChatGroup(chatGroups);
          break;
        case "add_member":
          var addMember = json.From<ChatAddMember>();
          // The member is added only after their icon has loaded, while the group list is
          // refreshed at once.
          LoadTitleIcon(addMember.member.title, () => {
            chatGroup.members.Add(addMember.member);
            if (channel == ChannelName(selectedGroupId)) {
              detailView.UpdateMembers();
            }
          });
          chatGroupView.UpdateChatGroup(chatGroups);
          break;
        case "remove_member":
          var removeMember = json.From<ChatRemoveMember>();
          // Members are removed by id, and an id with no match leaves the list unchanged.
          chatGroup.members.RemoveAll(member => member.id == removeMember.member_id);
          if (channel == ChannelName(selectedGroupId)) {
            detailView.UpdateMembers();
          }
          chatGroupView.UpdateChatGroup(chatGroups);
          break;
        default:
          break;
      }
      yield return null;
    }

    public void SelectChatGroup(int groupId)
    {
      // The steps run in order: mark the group read on the server, fetch its messages, load their
      // title icons, then fill the view. An error at either request stops the chain and shows the
      // error.
      App.proxy.chat.ReadChatGroup(groupId).Done(_ => {
        selectedGroup = chatGroups.Find(chatGroup => chatGroup.id == groupId);
        selectedGroupId = groupId;
        App.proxy.chat.ChatGroup(selectedGroupId).Done((vo) => {
          // Duplicate TitleVO references are dropped here, and LoadTitleIcons also removes
          // duplicates by icon path.
          var titles = vo.chat_group.chat_messages.Select(m => m.player.title).Distinct().ToList();
          LoadTitleIcons(titles, () => {
            selectedGroup.chat_messages = vo.chat_group.chat_messages;
            selectedGroup.unread_flg = false;
            groupDetailButton.SetActive(true);
            chatGroupView.UpdateChatGroup(chatGroups);
            stampSelectButton.SetInteractable(true);
            if (Application.platform == RuntimePlatform.WebGLPlayer) {
              webGLInputField.enabled = true;
            } else {
              inputField.enabled = true;
            }
            messageView.Init(selectedGroup, sceneAssets, OnClickDungeonEntryButton);
          });
        }).Catch(BaseScene.ShowError);
      }).Catch(BaseScene.ShowError);
    }

    public void UnselectChatGroup()
    {
      // The server is told the group is read before the local selection is cleared.
      App.proxy.chat.ReadChatGroup(selectedGroupId).Done((_) => {
        if (selectedGroup != null) {
          selectedGroup.unread_flg = false;
        }
        selectedGroup = null;
        selectedGroupId = 0;
        messageView.Reset();
      }).Catch(BaseScene.ShowError);
    }

    public void OnClickInputField()
    {
      // If only the placeholder is showing, the keyboard opens empty so the placeholder is not
      // edited.
      if (inputText.text == placeHolder) {
        keyboard = TouchScreenKeyboard.Open(string.Empty, TouchScreenKeyboardType.Default);
      } else {
        keyboard = TouchScreenKeyboard.Open(inputText.text, TouchScreenKeyboardType.Default);
      }
    }

    public void OnClickSubmitButton()
    {
      // The inputs are cleared only after the server accepts the message. On error the text stays.
      SendMessage(Application.platform == RuntimePlatform.WebGLPlayer ? webGLInputField.text : inputText.text, () => {
        messageSubmitButton.SetInteractable(false);
        webGLInputField.text = string.Empty;
        inputText.text = placeHolder;
      });
    }

    public void ShowDetailView()
    {
      // The detail view gets the current group plus the friend list and the limits taken from the
      // list response.
      detailView.Init(selectedGroup, friends, maxMemberNum, maxChatGroupNum, sceneAssets);
      chatGroupView.Hide();
      messageView.Hide();
      ShowTitle(PageTitle, "チャットグループ詳細", HideDetailView);
      detailView.Show();
    }

    public void ShowProfile(int player_id, Action onClose = null)
    {
      App.layer.modal.ShowLoading(0f);
      // The profile loads on top of this scene. Closing it unloads the profile scene and then runs
      // onClose.
      Profile.ProfileScene.Load(player_id, new Action(() => {
        StartCoroutine(BaseScene.Unload("Profile"));
        if (onClose != null) {
          onClose();
        }
      }), SceneMode.Additional);
    }

    public void OnClickDungeonEntryButton(int entry_id)
    {
      // The dungeon loads only if the server confirms the room exists. Otherwise the error is
      // shown.
      App.proxy.dungeonEntry.CheckRoomExists(entry_id).Done(vo =>
      {
        Dungeon.DungeonScene.LoadWithEntryId(entry_id);
      }).Catch(BaseScene.ShowError);
    }

    public void HideDetailView()
    {
      detailView.Hide();
      ShowTitle(PageTitle, string.Empty, Home.HomeScene.Load);
      chatGroupView.Show();
      messageView.Show();
    }

    public void SendMessage(string message, Action onfinish)
    {
      App.proxy.chat.SendMessage(selectedGroupId, message).Done(_ => {
        onfinish();
      }).Catch(BaseScene.ShowError);
    }

    public void SendStamp(StampVO stamp)
    {
      App.proxy.chat.SenStamp(selectedGroupId, stamp.stamp_code).Done(_ => {
      }).Catch(BaseScene.ShowError);
    }

    public void CreateChatGroup(Action<ChatGroupVO> onFinish)
    {
      App.proxy.chat.CreateChatGroup().Done((vo) => {
        // The new channel is recorded so that Clear unsubscribes it too.
        Subscribe(vo.chat_group.id, notifier);
        subscribedChatGroupIds.Add(vo.chat_group.id);
        onFinish(vo.chat_group);
      }).Catch(BaseScene.ShowError);
    }

    public void InviteMembers(List<int> player_ids, Action onFinish)
    {
      App.layer.modal.ShowLoading(1.4f);
      // HideLoading is called only on success, while the error path goes to ShowError.
      App.proxy.chat.InvitePlayers(selectedGroupId, player_ids).Done((vo) => {
        App.layer.modal.HideLoading();
        onFinish();
      }).Catch(BaseScene.ShowError);
    }

    public void ChangeGroupName(string newGroupName, Action onFinish)
    {
      App.layer.modal.ShowLoading(1.4f);
      App.proxy.chat.ChangeGroupName(selectedGroupId, newGroupName).Done((vo) => {
        App.layer.modal.HideLoading();
        onFinish();
      }).Catch(BaseScene.ShowError);
    }

    public void LeaveGroup()
    {
      App.layer.modal.ShowLoading(1.4f);
      // After the server confirms, the group is dropped from the local list and its channel is
      // unsubscribed. The screen then returns to the no-selection state, with selectedGroupId set
      // to 0 and the inputs disabled.
      App.proxy.chat.LeaveChatGroup(selectedGroupId).Done((vo) => {
        App.layer.modal.HideLoading();
        chatGroups.Remove(selectedGroup);
        chatGroupView.UpdateChatGroup(chatGroups);
        Unsubscribe(selectedGroupId);
        subscribedChatGroupIds.Remove(selectedGroupId);
        messageView.Reset();
        HideDetailView();
        groupDetailButton.SetActive(false);
        selectedGroup = null;
        selectedGroupId = 0;
        inputField.enabled = false;
        webGLInputField.enabled = false;
      }).Catch(BaseScene.ShowError);
    }

    public void Clear()
    {
      // After this the id list is empty, so a second call, such as FadeOut followed by Dispose,
      // unsubscribes nothing but still sends the read request.
      foreach (var chat_group_id in subscribedChatGroupIds) {
        Unsubscribe(chat_group_id);
      }
      subscribedChatGroupIds = new List<int>();
      App.proxy.chat.ReadChatGroup(selectedGroupId).Catch(BaseScene.ShowError);
    }

    public override IEnumerator FadeIn()
    {
      App.layer.menu.ShowMenuButton(string.Empty);
      ShowTitle(PageTitle, string.Empty, Home.HomeScene.Load);
      yield return fader.FadeIn();
    }

    public override IEnumerator FadeOut()
    {
      HideTitle();
      Clear();
      yield return fader.FadeOut(true);
    }

    string ChannelName(int chatGroupId)
    {
      // Group 42 maps to /chat/group/42. Dispatch and both subscription calls rely on this same
      // form.
      return "/chat/group/" + chatGroupId;
    }

    public void LoadTitleIcons(List<TitleVO> titles, Action onFinish)
    {
      // Titles with code 0 are skipped. Names are added to titleIconNames before loading, so a
      // later call made while the load runs will not request them again. For example, two titles
      // with the same new path give one asset name.
      var assetNames = titles.Where(title => title.code != 0 && !titleIconNames.Contains(title.icon_path)).Select(title => title.icon_path).Distinct().ToList();
      titleIconNames.AddRange(assetNames);
      StartCoroutine(sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.title_icon, assetNames, typeof(Sprite), _ => onFinish()));
    }

    public void LoadTitleIcon(TitleVO title, Action onFinish)
    {
      // If the icon is already known or the code is 0, onFinish runs at once without loading
      // anything.
      if (!titleIconNames.Contains(title.icon_path) && title.code != 0) {
        titleIconNames.Add(title.icon_path);
        var assetNames = new List<string>() { title.icon_path };
        StartCoroutine(sceneAssets.LoadAssetsFromBundle(AssetBundles.Paths.title_icon, assetNames, typeof(Sprite), _ => onFinish()));
      } else {
        onFinish();
      }
    }

    List<string> BuildAssetNames(ChatGroupListVO vo)
    {
      // Collects the icon paths of all group members, all friends and the player, without
      // duplicates. Assigning titleIconNames here means later loads skip these paths.
      titleIconNames = vo.chat_groups.SelectMany(chatGroup => chatGroup.members.Select(member => member.title.icon_path)).ToList();
      titleIconNames.AddRange(vo.friends.Select(player => player.title.icon_path).ToList());
      titleIconNames.Add(App.core.player.title.icon_path);
      titleIconNames = titleIconNames.Distinct().ToList();
      return titleIconNames;
    }

    public void OnApplicationPause(bool pauseStatus)
    {
      if (pauseStatus) {
        Pause();
      } else {
        Resume();
      }
    }

    private void Pause()
    {
    }

    private void Resume()
    {
      App.layer.modal.ShowLoading(1.4f);
      // Returning to the app refetches the list and runs the asset load and Init again, while the
      // channel subscriptions are left as they were.
      App.proxy.chat.ChatGroupList().Done(vo => {
        App.layer.modal.HideLoading();
        LoadAssets(vo);
      }).Catch(BaseScene.ShowError);
    }
  }
}
