/*
 * Shows a web page in an in-app panel with back, forward and close buttons. Load replaces any
 * earlier child WebViewObject with a new one, wires the three buttons to it and opens the URL.
 * Update then enables back and forward only while the page can move that way. Close hides the
 * panel and destroys the view.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Shared;

public class AppWebView : MonoBehaviour
{

  /// <summary>
  /// The web view currently shown; it is replaced on every Load and set to null when the panel
  /// closes.
  /// </summary>
  WebViewObject webViewObject;
  /// <summary>
  /// ヘッダー部
  /// </summary>
  [SerializeField] Image header;
  /// <summary>
  /// ブラウザの戻るボタン
  /// </summary>
  [SerializeField]
  Button backButton;
  /// <summary>
  /// ブラウザの進むボタン
  /// </summary>
  [SerializeField]
  Button forwardButton;
  /// <summary>
  /// ホームボタン
  /// </summary>
  [SerializeField]
  Button closeButton;

  public void Load(string url)
  {
    // Destroying the earlier view first means repeated Load calls never leave two web views
    // stacked in the panel.
    if (webViewObject)
    {
      Destroy(webViewObject);
    }

    // 開いた時にウインドウタイトルを消去
    GameObject winTitleTexObj = gameObject.FindDeep("Title", false);
    if (winTitleTexObj)
    {
      Text winTitleTex = winTitleTexObj.GetComponent<Text>();
      if (winTitleTex)
      {
        winTitleTex.text = string.Empty;
      }
    }

    // ①アクティブにしてWebViewオブジェクトを用意。
    gameObject.SetActive(true);
    webViewObject = new GameObject("WebViewObject").AddComponent<WebViewObject>();
    webViewObject.transform.SetParent(transform, false);

    // The lambdas read the field, not a local, so they act on whichever view is current when the
    // button is pressed.
    backButton.SetListener(() =>
    {
      webViewObject.GoBack();
    });

    forwardButton.SetListener(() =>
    {
      webViewObject.GoForward();
    });

    closeButton.SetListener(() =>
    {
      // WebViewオブジェクトを非アクティブにして閉じる
      gameObject.SetActive(false);
      Destroy(webViewObject);
      webViewObject = null;
    });

    // ②「WebViewObject.Init」でWebViewを初期化します。
    webViewObject.Init(null, false, string.Empty, null, null, true);
    // The page starts 84 units below the top edge of the screen; the other three edges have no
    // margin.
    webViewObject.SetMargins(0, 84, 0, 0);
    webViewObject.SetVisibility(true);
    // ③「WebViewObject.LoadURL」で、URLページを開きます。
    webViewObject.LoadURL(url.Replace(" ", "%20"));
  }

  void Update()
  {
    // 戻るボタン
    backButton.interactable = webViewObject.CanGoBack();
    // すすむボタン
    forwardButton.interactable = webViewObject.CanGoForward();
  }
}
