/*
 * Base MonoBehaviour for the app's components. It adds shortcuts for activation, deep lookup by
 * name, prefab instantiation under this transform and child removal, plus empty virtual Unity
 * message hooks. OnDestroy calls Dispose, so subclasses put their cleanup in Dispose.
 */
using System;
using UnityEngine;

namespace Core
{
  public class BaseScript : MonoBehaviour, IDisposable
  {
    public void SetActive(bool b)
    {
      gameObject.SetActive(b);
    }

    // 表示する
    public void SetActive()
    {
      SetActive(true);
    }

    /// <summary>
    /// Null when the transform is not a RectTransform, because of the as cast.
    /// </summary>
    public RectTransform rectTransform
    {
      get { return transform as RectTransform; }
    }

    public GameObject FindDeep(string gameObjectName)
    {
      return gameObject.FindDeep(gameObjectName, true);
    }

    public T FindDeep<T>(string gameObjectName) where T : Component
    {
      return gameObject.FindDeep<T>(gameObjectName, true);
    }

    /// <summary>
    /// SetParent with false keeps the prefab's local layout relative to the new parent rather than
    /// its world position.
    /// </summary>
    public T AddPrefab<T>(GameObject prefab)
    {
      var obj = Instantiate(prefab);
      obj.transform.SetParent(transform, false);
      return obj.GetComponent<T>();
    }

    public GameObject AddPrefab(GameObject prefab)
    {
      var obj = Instantiate(prefab);
      obj.transform.SetParent(transform, false);
      return obj;
    }

    /// <summary>
    /// Destroy takes effect at the end of the frame, so destroying children while iterating is
    /// allowed, but they are still present until then.
    /// </summary>
    public void RemoveAll()
    {
      foreach (Transform tr in transform)
      {
        Destroy(tr.gameObject);
      }
    }

    public void RemoveAll<T>(bool includeInactive = false) where T : Component
    {
      // GetComponentsInChildren also returns this object's own component, so a T on this
      // GameObject destroys it as well.
      var arrayComponent = gameObject.GetComponentsInChildren<T>(includeInactive);
      foreach (var component in arrayComponent)
      {
        Destroy(component.gameObject);
      }
    }

    protected virtual void Awake()
    {

    }

    protected virtual void Start()
    {

    }

    protected virtual void Update()
    {

    }

    public virtual void Dispose()
    {

    }

    protected virtual void OnApplicationQuit()
    {

    }

    void OnDestroy()
    {
      Dispose();
    }
  }
}
