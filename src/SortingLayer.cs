/*
 * Applies the chosen sorting layer name and order to this object's Renderer at Start, in edit mode
 * as well as in play mode.
 */
using UnityEngine;

[ExecuteInEditMode]
public class SortingLayer : MonoBehaviour
{
    public int sortingOrder;

    [SortingLayerNameAttribute(true)]
    public string layerName = "Default";

    void Start()
    {
        var renderer = GetComponent<Renderer>();
        if (renderer == null)
        {
            return;
        }
        // A null name keeps the renderer's current layer, but sortingOrder is still applied.
        if (layerName != null)
        {
            renderer.sortingLayerName = layerName;
        }
        renderer.sortingOrder = sortingOrder;
    }
}
