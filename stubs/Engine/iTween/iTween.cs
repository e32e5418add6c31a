// Stand-in for iTween: tweens do nothing and call no callbacks; Hash builds the argument table.
using System.Collections;
using UnityEngine;

public class iTween : MonoBehaviour
{
    public enum EaseType
    {
        linear,
        easeInExpo
    }

    public enum LoopType
    {
        none
    }

    public static Hashtable Hash(params object[] args)
    {
        var table = new Hashtable();
        // An odd last argument is dropped here; iTween logs an error and returns null.
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            table[args[i]] = args[i + 1];
        }
        return table;
    }

    public static void ValueTo(GameObject target, Hashtable args)
    {
    }

    public static void ScaleFrom(GameObject target, Vector3 scale, float time)
    {
    }

    public static void MoveFrom(GameObject target, Hashtable args)
    {
    }

    public static void PunchScale(GameObject target, Hashtable args)
    {
    }

    public static void PunchPosition(GameObject target, Hashtable args)
    {
    }

    public static void Stop(GameObject target)
    {
    }

    public static void StopByName(GameObject target, string name)
    {
    }
}
