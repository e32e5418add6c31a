/*
 * Takes a screenshot and then either shares it with a message through SocialConnector or just
 * reads the frame and finishes. The object is switched on before each capture coroutine and
 * switched off again when it ends, so the object only needs to be active while a capture runs.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using SocialConnector;

namespace Shared
{
  public class SendSNS : MonoBehaviour
  {
    public SendSNS() : base()
    {
    }

    public void CaptureAndShare(Action onFinish)
    {
      Debug.Log("CaptureAndShare");
      // Coroutines only run on an active object, so the object is switched on before the capture
      // starts.
      gameObject.SetActive(true);

      // SS取得
      StartTakeSS((msg, imagePath) =>
      {
        if (onFinish != null)
        {
          onFinish();
        }

        // The share starts only after the caller's onFinish has run, and it uses the captured file
        // path.
        SocialConnector.SocialConnector.Share(msg, "https://www.game.example/", imagePath);
      });
    }

    public void CaptureAndSendBrowser(Action onFinish)
    {
      Debug.Log("CaptureAndSeBrowser");
      gameObject.SetActive(true);
      StartCoroutine(TakeScreenshotUsingReadPixels(onFinish));
    }

    private void StartTakeSS(Action<string, string> onFinish)
    {
      // 連続撮影すると動きだすスクロールビューがある場合、2枚目以降撮影できない。
      StartCoroutine(TakeScreenShot(onFinish));
    }

    private IEnumerator TakeScreenShot(Action<string, string> onFinish)
    {
      string imageName = "ss.png";
      string msg = "箱庭を飾れるスマホゲーム『式姫転遊記』、私の式庵はこれっ！ #転遊記 #式庵";
      string imagePath = imageName;

      imagePath = Path.Combine(Application.persistentDataPath, imageName);
      Debug.Log("TakeScreenShot, imagePath:" + imagePath);

      // Any old file is deleted first so that the existence check below cannot find the previous
      // capture.
      File.Delete(imagePath);
      ScreenCapture.CaptureScreenshot(imageName);

      // 保存確認
      float latency = 0f;
      float latencyLimit = 5f;

      // Polls each frame until the file exists or about five seconds of frame time have passed;
      // after a timeout it goes on with the path anyway.
      while (latency < latencyLimit)
      {
        if (File.Exists(imagePath))
        {
          break;
        }
        latency += Time.deltaTime;

        yield return null;
      }
      Debug.Log("Take SS latency:" + latency);

      yield return null;

      Debug.Log("SNS data, msg:" + msg + " imagePath:" + imagePath);

      if (onFinish != null)
      {
        onFinish(msg, imagePath);
      }

      gameObject.SetActive(false);
    }

    private IEnumerator TakeScreenshotUsingReadPixels(Action onFinish)
    {
      // ReadPixels reads the current render target, so it waits here until the frame has been
      // fully drawn.
      yield return new WaitForEndOfFrame();

      int width = Screen.width;
      int height = Screen.height;

      Texture2D tex = new Texture2D(width, height, TextureFormat.RGB24, false);
      tex.ReadPixels(new Rect(0, 0, width, height), 0, 0);
      tex.Apply();

      gameObject.SetActive(false);

      if (onFinish != null)
      {
        onFinish();
      }
    }
  }
}
