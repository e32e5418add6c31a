/*
 * Base class for a table cell that holds one data item. It records the item's index and reads or
 * moves its RectTransform by height, top edge or bottom edge, in the parent's anchored
 * coordinates. Subclasses override UpdateContent to show an item and Dispose to release it.
 */
using UnityEngine;

namespace Shared {
	public class TableViewCell<T> : ViewController {

		public int DataIndex { get; set; }
		
		public float Height {
			get {
				return CachedRectTransform.sizeDelta.y;
			}
			set {
				var size = CachedRectTransform.sizeDelta;
				size.y = value;
				CachedRectTransform.sizeDelta = size;
			}
		}

		// RectTransform.rect.yMax
		public Vector2 Top {
			get {
				var corners = new Vector3[4];
				CachedRectTransform.GetLocalCorners (corners);
				// GetLocalCorners fills bottom-left, top-left, top-right, bottom-right, so corner
				// 1 gives the top offset. The setter subtracts that same offset, so reading Top
				// returns what was set.
				return CachedRectTransform.anchoredPosition + new Vector2 (0, corners [1].y);// yMax
			}
			set {
				var corners = new Vector3[4];
				CachedRectTransform.GetLocalCorners (corners);
				CachedRectTransform.anchoredPosition = value - new Vector2 (0, corners [1].y);// yMax
			}
		}
		
		// RectTransform.rect.yMin
		public Vector2 Bottom {
			get {
				var corners = new Vector3[4];
				CachedRectTransform.GetLocalCorners (corners);
				return CachedRectTransform.anchoredPosition + new Vector2 (0, corners [3].y);// yMin
			}
			set {
				var corners = new Vector3[4];
				CachedRectTransform.GetLocalCorners (corners);
				CachedRectTransform.anchoredPosition = value - new Vector2 (0, corners [3].y);// yMin
			}
		}

		public virtual void UpdateContent (T itemData) { }
		public virtual void Dispose () { }
	}
}
