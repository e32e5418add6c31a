/*
 * Runs the login bonus window. Open hides the content and shows loading, fetches the bonuses, and
 * loads the board and tab sprites. It then initializes the window and plays the open animation.
 * Boards are created on first use and cached by index, and only the current one is shown. When
 * there is more than one bonus, each bonus gets a tab that switches between boards.
 */
namespace Scenes.Home
{

using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Core;
using Core.VO;
using Shared;
using Shared.Modal;

public class LoginBonusWindow : BaseWindow {
  private static readonly int INIT_TOGGLE_INDEX = 0;
  [SerializeField] private Animator _animator;
  [SerializeField] private GameObject _content;
  [SerializeField] private GameObject _boardRoot;
  [SerializeField] private GameObject _boardPrefab;
  [SerializeField] private ToggleGroup _toggleGroup;
  [SerializeField] private GameObject _dynamicTogglePrefab;
  private SceneAssets _sceneAssets;
  private Action _onClose;
  private List<LoginBonusVO> _loginBonusVOs;
  private Dictionary<int, LoginBonusBoard> _indexToBoard = new Dictionary<int, LoginBonusBoard>();
  /// <summary>
  /// Index of the board on screen. It starts at the first bonus and changes only in OnToggleClick.
  /// </summary>
  private int _currentBoardIndex = INIT_TOGGLE_INDEX;

  public void Open(SceneAssets sceneAssets, Action onClose = null) {
    // The content stays hidden until the data and assets are loaded; the override Open turns it
    // back on.
    Hide();
    SetActive(true);

    App.layer.modal.ShowLoading();
    Load(sceneAssets, (vo) => {
      Init(vo, sceneAssets, onClose);

      Open(() => {
        App.layer.modal.HideLoading();
        App.layer.modal.HideBlankModal();
      });
    });
  }

  public override void Open(Action onOpen = null) {
    base.Open(onOpen);
    _animator.Play("Open");
    _content.SetActive(true);
    GetCurrentBoard().Show();
  }

  private void Init(LoginBonusResVO vo, SceneAssets sceneAssets, Action onClose = null) {
    _sceneAssets = sceneAssets;
    _onClose = onClose;
    _loginBonusVOs = vo.login_bonuses;

    // Only the current board is built here; the others are created when their tab is first
    // clicked.
    FindOrCreateBoard(_currentBoardIndex, _loginBonusVOs[_currentBoardIndex]);

    if (NeedsToggles()) {
      CreateToggles();
    }
  }

  private bool NeedsToggles() {
    return _loginBonusVOs.Count > 1;
  }

  private List<DynamicToggle> CreateToggles() {
    var bonuses = _loginBonusVOs;
    List<DynamicToggle> toggles = new List<DynamicToggle>();

    for (int index = 0; index < bonuses.Count; index++) {
      // Copies the loop index so that each listener closure captures its own value rather than the
      // shared loop variable.
      int i = index;
      LoginBonusVO bonus = bonuses[i];

      DynamicToggle toggle = _toggleGroup.gameObject.AddPrefab<DynamicToggle>(_dynamicTogglePrefab);
      toggle.SetTextImageSprite(_sceneAssets.Find<Sprite>(bonus.tab_text_path));
      toggle.SetIndex(i, bonuses.Count);
      toggle.toggle.isOn = i == INIT_TOGGLE_INDEX;
      toggle.toggle.group = _toggleGroup;

      toggle.toggle.SetListener((_) => {
        OnToggleClick(i);
        toggle.toggle.SetToggleLabelColor();
      });
      toggle.toggle.SetToggleLabelColor();
    }

    return toggles;
  }

  private void OnToggleClick(int index) {
    // Clicking the active tab again does nothing, so its board is not hidden and reshown.
    if (index == _currentBoardIndex) {
      return;
    }

    var newBoard = FindOrCreateBoard(index, _loginBonusVOs[index]);

    // The old board is hidden before the index moves, because GetCurrentBoard reads the index.
    GetCurrentBoard().Hide();
    _currentBoardIndex = index;
    newBoard.Show();
  }

  private LoginBonusBoard GetCurrentBoard() {
    return FindOrCreateBoard(_currentBoardIndex, _loginBonusVOs[_currentBoardIndex]);
  }

  private LoginBonusBoard FindOrCreateBoard(int index, LoginBonusVO vo) {
    if (_indexToBoard.ContainsKey(index)) {
      return _indexToBoard[index];
    }

    LoginBonusBoard board = _boardRoot.AddPrefab<LoginBonusBoard>(_boardPrefab);
    board.Init(vo, _sceneAssets);
    // Title placement follows whether tabs exist: the higher title is used for several bonuses and
    // the lower one for a single bonus.
    if (NeedsToggles()) {
      board.ShowHigherTitle();
    } else {
      board.ShowLowerTitle();
    }
    _indexToBoard[index] = board;
    return board;
  }

  private void Hide() {
    _content.SetActive(false);
  }

  private void Load(SceneAssets sceneAssets, Action<LoginBonusResVO> onFinish) {
    App.proxy.loginBonusProxy.LoginBonuses()
    .Done((vo) => {
      // Assets load in a coroutine after the response arrives. onFinish runs only after both the
      // board assets and the tab sprites have loaded, and request errors go to the shared error
      // display.
      StartCoroutine(LoadAssets(vo, sceneAssets, () => {
        onFinish(vo);
      }));
    })
    .Catch(BaseScene.ShowError);
  }

  private IEnumerator LoadAssets(LoginBonusResVO vo, SceneAssets sceneAssets, Action onFinish) {
    yield return LoginBonusBoard.LoadAssets(vo.login_bonuses, sceneAssets);

    yield return sceneAssets.Load(vo.login_bonuses.Select(l => l.tab_text_path).ToList(), typeof(Sprite));

    if (onFinish != null) {
      onFinish();
    }
  }

  public void Close() {
    StartCoroutine(CloseInternal());
  }

  private IEnumerator CloseInternal() {
    _animator.Play("Close");
    // Waits one frame so the animator has entered the Close state before it is waited on; the
    // window closes only after that animation ends.
    yield return null;
    yield return new WaitForAnimation(_animator, 0);
    Close(_onClose);
  }
}
}
