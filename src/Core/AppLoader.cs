/*
 * Sends JSON GET and POST requests to the API host and texture requests to the asset host from
 * coroutines, with Promise wrappers around each. For JSON, Get/PostJson build and start the
 * request with the stored headers. RequestJson then waits up to ten seconds and handles timeouts,
 * network errors, HTTP errors and Set-Cookie headers. BuildResponse splits the reply into a head
 * object and a body, decrypts the body when the head says so, and routes on the status to the
 * success callback, the error callback or a modal dialog. htHeader carries the cookie from one
 * request to the next on the same loader.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using Scenes.Title;
using UnityEngine.Networking;
using Core.VO;
using Proxies;
using Scenes;

namespace Core
{
  public class AppLoader : BaseScript
  {
    /// <summary>
    /// Status values read from the response head; BuildResponse switches on them, and any other
    /// value falls into its default branch.
    /// </summary>
    public const int STATUS_SUCCESS = 0;
    public const int STATUS_ERROR = 1;
    public const int STATUS_MAINTENANCE = 2;
    public const int STATUS_INVALID_REQUEST_TOKEN = 3;
    public const int STATUS_INVALID_PLAYER = 4;
    /// <summary>
    /// Extra request headers that AddCookie copies onto every request; ParseCookie fills this from
    /// Set-Cookie responses.
    /// </summary>
    private Dictionary<string, string> htHeader = new Dictionary<string, string>();
    /// <summary>
    /// Timeout in seconds, measured against Time.realtimeSinceStartup.
    /// </summary>
    private const int TIMEOUT = 10;

    // 復号化用デフォルトキー
    private const string DEFAULT_CRYPT_KEY = "DEFAULT_CRYPT_KEY_PLACEHOLDER";
    /// <summary>
    /// Marker between the head and the body in a raw reply; SeparateHeader splits at its first
    /// occurrence.
    /// </summary>
    private const string del = ",\"body\":";

    /// <summary>
    /// Waits for a started request and reports any failure, but does not parse the reply. Callers
    /// run BuildResponse after this coroutine ends.
    /// </summary>
    public IEnumerator RequestJson(UnityWebRequest www, Action<Exception> errorCallback)
    {
      Debug.Log(www.method + " url: " + www.url.Green());
      var startTime = Time.realtimeSinceStartup;
      while (true)
      {
        if (www.isDone)
        {
          break;
        }
        // realtimeSinceStartup ignores Time.timeScale, so a slowed or paused game still times out
        // after ten real seconds.
        var diffTime = Time.realtimeSinceStartup - startTime;
        if (diffTime < TIMEOUT)
        {
          yield return null;
          continue;
        }

        // On timeout the request is aborted and errorCallback is called; with no callback a dialog
        // opens.
        www.Abort();
        if (errorCallback != null)
        {
          errorCallback.Invoke(new TimeoutException("Request timed out"));
          yield break;
        }
        App.layer.modal.OpenConfirmWindow("通信エラー", "サーバーからの応答がありません\nタイムアウトが発生しました。", w => { w.Close(); });
        yield break;
      }

      // A network error either calls errorCallback or opens a dialog, never both.
      if (www.isNetworkError)
      {
        BuildNetworkErrorResponse(www, errorCallback);
        yield break;
      }

      // An HTTP error may open a dialog for 401 or 500 and also calls errorCallback when one is
      // given, so both can happen.
      if (www.isHttpError)
      {
        BuildHttpErrorResponse(www);
        errorCallback?.Invoke(new Exception(www.error));
        yield break;
      }

      // On WebGL, response cookies are not copied into htHeader.
      if (Application.platform != RuntimePlatform.WebGLPlayer)
      {
        ParseCookie(www);
      }
    }

    /// <summary>
    /// Resolve and Reject are passed as the callbacks. On a maintenance status or an unparsable
    /// body, only a dialog opens, and neither Resolve nor Reject is called.
    /// </summary>
    public Shared.Promise<T> GetJsonPromise<T>(string url, Dictionary<string, string> args = null, bool useAssetsVersion = true)
        where T : BaseVO
    {
      Shared.Promise<T> ret = new Shared.Promise<T>();
      StartCoroutine(GetJson<T>(url, args, ret.Resolve, ret.Reject, useAssetsVersion));
      return ret;
    }

    public IEnumerator GetJson<T>(string url, Dictionary<string, string> args = null, Action<T> callback = null, Action<Exception> errorCallback = null, bool useAssetsVersion = true) where T : BaseVO
    {
      // The query string comes from ArgsToString; for example {a:1, b:2} appends "?a=1&b=2", with
      // values inserted exactly as given.
      var www = new UnityWebRequest(ServerConfig.Instance.apiHost + url + ArgsToString(args));
      www.method = UnityWebRequest.kHttpVerbGET;
      AddCookie(www);
      www.downloadHandler = new DownloadHandlerBuffer();
      www.SendWebRequest();
      // On timeout RequestJson aborts the request, so BuildResponse sees a network error and
      // returns.
      yield return RequestJson(www, errorCallback);
      BuildResponse<T>(www, callback, errorCallback, useAssetsVersion);
    }

    public Shared.Promise<T> PostJsonPromise<T>(string url, string args = null, bool useAssetsVersion = true)
        where T : BaseVO
    {
      Shared.Promise<T> ret = new Shared.Promise<T>();
      StartCoroutine(PostJson<T>(url, args, ret.Resolve, ret.Reject, useAssetsVersion));
      return ret;
    }

    public IEnumerator PostJson<T>(string url, string args = null, Action<T> callback = null, Action<Exception> errorCallback = null, bool useAssetsVersion = true) where T : BaseVO
    {
      // When no body is passed, the shared BaseProxy.paramJson is sent instead.
      args = args ?? Proxies.BaseProxy.paramJson;
      Debug.Log("args:" + args);
      var postBytes = System.Text.Encoding.Default.GetBytes(args);
      var www = new UnityWebRequest(ServerConfig.Instance.apiHost + url);
      www.method = UnityWebRequest.kHttpVerbPOST;
      www.chunkedTransfer = false;  // see https://forum.unity.com/threads/post-request-dont-work.472249/#post-3222418
      AddCookie(www);
      www.downloadHandler = new DownloadHandlerBuffer();
      www.uploadHandler = new UploadHandlerRaw(postBytes);
      www.SendWebRequest();
      yield return RequestJson(www, errorCallback);
      BuildResponse<T>(www, callback, errorCallback, useAssetsVersion);
    }

    /// <summary>
    /// Returns at once after a network or HTTP error, because RequestJson has already reported it.
    /// </summary>
    private static void BuildResponse<T>(UnityWebRequest www, Action<T> callback, Action<Exception> errorCallback, bool useAssetsVersion) where T : BaseVO
    {
      if (www.isNetworkError || www.isHttpError)
      {
        return;
      }

      Debug.Log("raw msg:" + www.downloadHandler.text);
      SeparateHeader(www.downloadHandler.text, out Response head, out string body);

      // The body is decrypted with the assets version when useAssetsVersion is set, and with the
      // built-in default key otherwise.
      var cryptKey = DEFAULT_CRYPT_KEY;
      if (useAssetsVersion)
      {
        cryptKey = ServerConfig.Instance.assetsVersion;
      }

      // When an error callback is given, an ERROR status or an unknown status becomes an Exception
      // carrying the server message. Token and player statuses become a GoToTitleException.
      // Without a callback, each of these opens an error dialog instead. A maintenance status
      // always closes the loading overlays and shows a dialog, whether or not a callback is given.
      switch (head.head.status)
      {
        case STATUS_SUCCESS:
          T ret;
          // A failure in decryption or parsing opens the invalid-message dialog and skips the
          // callback.
          try
          {
            if (head.head.crypt)
            {
              body = Decrypter.Decrypt(body, cryptKey);
            }
            Debug.Log("body:" + body);
            ret = body.From<T>();
          }
          catch (Exception ex)
          {
            Debug.LogError("exception:" + ex);
            App.layer.modal.OpenErrorWindow("エラー", "不正なメッセージを受け取りました。");
            break;
          }
          // The callback runs outside the try, so an exception thrown inside it propagates instead
          // of being shown as a bad message.
          callback?.Invoke(ret);
          break;
        case STATUS_MAINTENANCE:
          App.layer.modal.HideLoading();
          App.layer.modal.HideBlankModal();
          App.layer.modal.OpenErrorWindow("メンテナンス", head.head.message);
          break;
        case STATUS_ERROR:
          if (errorCallback != null)
          {
            errorCallback.Invoke(new Exception(head.head.message));
            break;
          }

          App.layer.modal.OpenErrorWindow("エラー", head.head.message);
          break;
        case STATUS_INVALID_REQUEST_TOKEN:
        case STATUS_INVALID_PLAYER:
          if (errorCallback != null)
          {
            errorCallback.Invoke(new GoToTitleException(head.head.message));
            break;
          }

          App.layer.modal.OpenErrorWindow("エラー", head.head.message);
          break;
        default:
          if (errorCallback != null)
          {
            errorCallback.Invoke(new Exception(head.head.message));
            break;
          }

          var errorMessageDefault = "不明なステータスを受け取りました。status:" + head.head.status + "\n" + head.head.message;
          App.layer.modal.OpenErrorWindow("エラー", errorMessageDefault);
          Debug.LogError("[AppLoader] : Unknown STATUS:" + head.head.status);
          break;
      }
    }

    /// <summary>
    /// Splits a reply such as {"head":{…},"body":{"x":1}}. The head is everything before the marker
    /// plus "}", which gives {"head":{…}}. A plain body drops the last character, giving {"x":1}.
    /// An encrypted body such as "abc"} skips the opening quote and drops the closing quote and
    /// brace, giving abc. If the marker is missing, IndexOf returns -1 and Substring throws.
    /// </summary>
    private static void SeparateHeader(string src, out Response response, out string body)
    {
      int timeStartPos = 0;
      int bodyPos = src.IndexOf(del);
      int bodyStartPos = del.Length + bodyPos;
      int bodyLength = src.Length - bodyStartPos;

      response = (src.Substring(timeStartPos, bodyPos) + @"}").From<Response>();
      if(response.head.crypt)
      {
        body = src.Substring(bodyStartPos + 1, bodyLength - 3);
      }
      else
      {
        body = src.Substring(bodyStartPos, bodyLength - 1);
      }
    }

    /// <summary>
    /// Logs the error, then either shows a generic network dialog or hands the error text to
    /// errorCallback as an Exception.
    /// </summary>
    private static void BuildNetworkErrorResponse(UnityWebRequest www, Action<Exception> errorCallback)
    {
      Debug.LogError("Error occured:" + www.error);

      if (errorCallback == null)
      {
        App.layer.modal.OpenConfirmWindow("エラー", "通信エラーが発生しました。\n通信状況の良い所でお試し下さい。", w => { w.Close(); });
        return;
      }

      errorCallback.Invoke(new Exception(www.error));
    }

    /// <summary>
    /// Only 401 and 500 show a dialog; other HTTP error codes are only logged here.
    /// </summary>
    private static void BuildHttpErrorResponse(UnityWebRequest www)
    {
      Debug.LogError("Error occured:" + www.error);
      switch (www.responseCode)
      {
        case 401:
          App.layer.modal.OpenErrorWindow("認証", "ログインが必要です。");
          break;
        case 500:
          App.layer.modal.OpenErrorWindow("エラー", "エラーが発生しました。");
          break;
      }
    }

    /// <summary>
    /// Builds a fresh header set with the JSON content type and the access token, using an empty
    /// token when none is set.
    /// </summary>
    private static Dictionary<string, string> AddHeader()
    {
      var headers = new Dictionary<string, string>
      {
        { "Content-Type", "application/json; charaset=UTF-8" },
        { "token", ServerConfig.Instance.accessToken ?? string.Empty }
      };
      return headers;
    }

    /// <summary>
    /// The content type is set first, then each stored header, such as Cookie, is copied on top.
    /// </summary>
    private void AddCookie(UnityWebRequest www)
    {
      www.SetRequestHeader("Content-Type", "application/json; charaset=UTF-8");
      if (htHeader.Count > 0)
      {
        foreach (string str in htHeader.Keys)
        {
          www.SetRequestHeader(str, htHeader[str]);
        }
      }
    }

    /// <summary>
    /// Keeps every attribute of a Set-Cookie value except those starting with "path=". The check is
    /// case-sensitive, so "Path=" is kept. For example "sid=1; path=/; HttpOnly" is stored as
    /// "sid=1; HttpOnly". Each cookie found replaces the stored Cookie header. A value with nothing
    /// left after filtering clears all stored headers.
    /// </summary>
    private void ParseCookie(UnityWebRequest www)
    {
      foreach (KeyValuePair<string, string> entry in www.GetResponseHeaders())
      {
        if (!entry.Key.ToLower().Equals("set-cookie"))
          continue;

        string cookie = string.Empty;
        string separator = string.Empty;
        string[] arrSetCookieResponse = entry.Value.Split(new string[] { "; " }, StringSplitOptions.None);
        foreach (string str in arrSetCookieResponse)
        {
          if (str.StartsWith("path=", StringComparison.Ordinal))
            continue;
          cookie = cookie + separator + str;
          separator = "; ";
        }
        if (cookie.Length > 0)
        {
          htHeader["Cookie"] = cookie;
          continue;
        }
        htHeader.Clear();
      }
    }

    /// <summary>
    /// Joins pairs as key=value with "&amp;" and a leading "?". A null or empty dictionary gives an
    /// empty string, so the URL stays unchanged.
    /// </summary>
    private static string ArgsToString(Dictionary<string, string> param)
    {
      if (param == null)
        return string.Empty;
      string str = string.Empty;
      foreach (string key in param.Keys)
      {
        if (str.Length > 0)
        {
          str += '&';
        }
        var a = str;
        str = a + key + '=' + param[key];
      }
      return str.Length > 0 ? "?" + str : string.Empty;
    }

    /// <summary>
    /// Texture errors arrive as strings and are wrapped in an Exception before rejecting the
    /// promise.
    /// </summary>
    public Shared.Promise<Texture2D> GetTexturePromise(string path)
    {
      Shared.Promise<Texture2D> ret = new Shared.Promise<Texture2D>();
      StartCoroutine(GetTexture(path, ret.Resolve, message => ret.Reject(new Exception(message))));
      return ret;
    }

    /// <summary>
    /// The URL is host + "/" + path + "?assets_version=" + version; for example host "h", path
    /// "a.png" and version "5" give "h/a.png?assets_version=5". When errorCallback is null, any
    /// failure ends without a report.
    /// </summary>
    public IEnumerator GetTexture(string path, Action<Texture2D> callback, Action<string> errorCallback = null)
    {
      if (string.IsNullOrEmpty(ServerConfig.Instance.assetHost))
      {
        Debug.LogError("GetTexture, AssetHost is empty");
        errorCallback?.Invoke("画像の読み込みに失敗しました。");
        yield break;
      }

      if (string.IsNullOrEmpty(path))
      {
        Debug.LogError("GetTexture, URL is empty");
        errorCallback?.Invoke("画像の読み込みに失敗しました。");
        yield break;
      }

      var url = ServerConfig.Instance.assetHost + '/' + path + "?assets_version=" + ServerConfig.Instance.assetsVersion;
      // The using block disposes the request after the callback has run.
      using (UnityWebRequest req = UnityWebRequestTexture.GetTexture(url))
      {
        yield return req.SendWebRequest();
        if (req.isNetworkError || req.isHttpError || req.responseCode == 403L)
        {
          if (errorCallback != null)
          {
            errorCallback("画像の読み込みに失敗しました。");
            Debug.LogError("LoadError in AppLoader.GetTexture, url : " + url);
          }
        }
        else
        {
          Texture2D tex = DownloadHandlerTexture.GetContent(req);
          if (tex == null)
          {
            if (errorCallback != null)
            {
              // Unlike the other failures, this message includes the URL instead of the fixed
              // user-facing text.
              errorCallback("Error in AppLoader.GetTexture, tex == null" + ", url:" + url);
            }
          }
          else
          {
            if (callback != null)
            {
              callback(tex);
            }
          }
        }
      }
    }
  }
}
