/*
 * A modal window for player data transfer or linking, built from a prefab by one of two factory
 * methods. Init sets the title, wires the background button to close the window, and links two
 * tabs so that turning one on shows its view and hides the other. With inputOnly, the tabs are
 * hidden and only the code input view is shown. Both views receive the mode flag and a callback
 * that closes this window.
 */
using UnityEngine;
using UnityEngine.UI;

using Core;
using Shared.Modal;

/// <summary>
/// プレイヤーの引き継ぎ・連携のウインドウ
/// </summary>
public class PlayerTransferWindow : BaseWindow
{
    [SerializeField] private Text _title;

    [SerializeField] private ToggleGroup    _toggleGroup;
    [SerializeField] private Toggle         _codeCreationToggle;
    [SerializeField] private Toggle         _codeInputToggle;

    [SerializeField] private TransferCodeCreationView _codeCreationView;
    [SerializeField] private TransferCodeInputView    _codeInputView;

    [SerializeField] private Button     _bgButton;

    /// <summary>
    /// prefabから引継ぎウィンドウを作る
    /// </summary>
    /// <param name="prefab">生成するprefab</param>
    /// <param name="inputOnly">入力のみ表示するか</param>
    public static PlayerTransferWindow BuildForTransfer(GameObject prefab, bool inputOnly)
    {
        // Logs and returns null when BuildFromPrefab yields no window, so callers must check the
        // result.
        var window = BuildFromPrefab<PlayerTransferWindow>(prefab);
        if (window == null)
        {
            Debug.unityLogger.LogError("PlayerTransferWindow.Build", "window == null");
            return null;
        }
        window.Init(link:false, inputOnly:inputOnly);
        return window;
    }

    /// <summary>
    /// prefabから連携ウィンドウを作る
    /// </summary>
    /// <param name="prefab">生成するprefab</param>
    /// <param name="inputOnly">入力のみ表示するか</param>
    public static PlayerTransferWindow BuildForLink(GameObject prefab, bool inputOnly)
    {
        var window = BuildFromPrefab<PlayerTransferWindow>(prefab);
        if (window == null)
        {
            Debug.unityLogger.LogError("PlayerTransferWindow.Build", "window == null");
            return null;
        }
        window.Init(link: true, inputOnly: inputOnly);
        return window;
    }

    /// <summary>
    /// 初期化
    /// </summary>
    /// <param name="link">引き継ぎ or 連携</param>
    /// <param name="inputOnly">入力のみ表示するか</param>
    private void Init(bool link, bool inputOnly)
    {
        _bgButton.SetListener(() => { Close(); });

        _title.text = link ? "連携" : "引き継ぎ";
        // Both handlers refresh both labels, so whichever toggle fires, the two label colors match
        // the current state; only the toggle turning on swaps the views.
        _codeCreationToggle.SetListener<bool>( isOn =>
        {
            _codeCreationToggle.SetToggleLabelColor();
            _codeInputToggle.SetToggleLabelColor();
            if (isOn)
            {
                onCodeCreationToggleBecomeOn();
            }
        });
        _codeInputToggle.SetListener<bool>( isOn =>
        {
            _codeCreationToggle.SetToggleLabelColor();
            _codeInputToggle.SetToggleLabelColor();
            if (isOn)
            {
                onCodeInputToggleBecomeOn();
            }
        });

        // The listeners are already attached, so these assignments fire them when a value changes;
        // the branch below then sets the views explicitly either way.
        _codeCreationToggle.isOn = true;
        _codeInputToggle.isOn    = false;

        if (inputOnly)
        {
            _toggleGroup.SetActive(false);      // データ連携の表示タブは隠す
            _codeCreationView.SetActive(false); // データ連携タブの表示も隠す
            _codeInputView.SetActive(true);     // データ連携コード入力の表示を有効
        }
        else
        {
            _codeCreationView.SetActive(true);  // データ連携タブの表示を有効
            _codeInputView.SetActive(false);    // データ連携コード入力の表示を隠す
        }

        // Closing from inside either view closes the whole window.
        _codeCreationView.Init(link, () => { Close(); } );
        _codeInputView.Init(link, () => { Close(); } );
    }

    /// <summary>
    /// データ連携タブがONになった時の処理
    /// </summary>
    private void onCodeCreationToggleBecomeOn()
    {
        _codeCreationView.SetActive(true);
        _codeInputView.SetActive(false);
    }

    /// <summary>
    /// データ連携コード入力タブがONになった時の処理
    /// </summary>
    private void onCodeInputToggleBecomeOn()
    {
        _codeCreationView.SetActive(false);
        _codeInputView.SetActive(true);
    }
}
