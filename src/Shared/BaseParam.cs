using UnityEngine;

namespace Shared
{
  /// <summary>
  /// Request parameters: the public fields of the runtime type, posted as JSON.
  /// </summary>
  [System.Serializable]
  public class BaseParam
  {
    public string json
    {
      get { return JsonUtility.ToJson(this); }
    }
  }
}
