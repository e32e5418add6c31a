// Stand-in for Unity's UnityEngine.Rendering: the sorting group, a plain component.
using UnityEngine;

namespace UnityEngine.Rendering
{
    public class SortingGroup : Behaviour
    {
        public string sortingLayerName = "Default";
        public int sortingOrder;
    }
}
