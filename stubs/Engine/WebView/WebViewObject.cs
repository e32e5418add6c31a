// Stand-in for unity-webview's WebViewObject: there is no web view, so nothing is shown or loaded and there is no history.
using System;
using UnityEngine;

public class WebViewObject : MonoBehaviour
{
    public void Init(Action<string> cb, bool transparent, string ua, Action<string> err, Action<string> ld, bool enableWKWebView)
    {
    }

    public void SetMargins(int left, int top, int right, int bottom)
    {
    }

    public void SetVisibility(bool v)
    {
    }

    public void LoadURL(string url)
    {
    }

    public bool CanGoBack()
    {
        return false;
    }

    public bool CanGoForward()
    {
        return false;
    }

    public void GoBack()
    {
    }

    public void GoForward()
    {
    }
}
