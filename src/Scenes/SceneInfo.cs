/*
 * An empty ScriptableObject type that declares no data or behavior.
 */
using UnityEngine;
namespace Scenes
{
    public class SceneInfo : ScriptableObject
    {
    }
}
