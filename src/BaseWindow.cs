using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Core;

/// <summary>
/// Base of the modal windows. BuildFromPrefab places a new window under the modal layer; Close
/// destroys it, and Dispose then runs from BaseScript.OnDestroy.
/// </summary>
public class BaseWindow : BaseScript
{
    // 開いた後に選択する
    public Selectable selectFirst { get; protected set; }

    /// <summary>
    /// Returns null when the prefab has no T; the copy is then left as it is.
    /// </summary>
    public static T BuildFromPrefab<T>(GameObject prefab) where T : BaseWindow
    {
        var window = Instantiate(prefab).GetComponent<T>();
        if (window != null)
        {
            App.layer.modal.Open(window);
        }
        return window;
    }

    /// <summary>
    /// The selection made before opening is kept for Close. selectFirst is selected a frame later,
    /// so subclasses may set it after calling Open.
    /// </summary>
    public virtual void Open(Action onOpen = null)
    {
        SetActive(true);
        AppEventHandler.StoreSelectedGameObject();
        StartCoroutine(SelectFirst());
        if (onOpen != null)
        {
            onOpen();
        }
    }

    private IEnumerator SelectFirst()
    {
        yield return null;
        AppEventHandler.SelectFirst(selectFirst);
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so onClose still runs while the window exists.
    /// </summary>
    public virtual void Close(Action onClose = null)
    {
        AppEventHandler.RevertSelectedGameObject();
        Destroy(gameObject);
        if (onClose != null)
        {
            onClose();
        }
    }
}
