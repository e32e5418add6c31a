using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Shared {
	/// <summary>
	/// A vertical list in a ScrollRect: one cell per tableData item, copied from cellBase and
	/// stacked from the top of the content by CellHeightAtIndex.
	/// </summary>
	[RequireComponent(typeof(ScrollRect))]
	public class TableViewController<T> : ViewController {

		// 各セルのもとになるオブジェクト
		[SerializeField] private GameObject cellBase;

		protected List<T> tableData = new List<T>();

		protected List<TableViewCell<T>> cells = new List<TableViewCell<T>>();

		/// <summary>
		/// An inverse table starts at the bottom: a reload scrolls to the last row instead of the
		/// first.
		/// </summary>
		protected bool inverse;

		private ScrollRect cachedScrollRect;

		public ScrollRect CachedScrollRect {
			get {
				if (cachedScrollRect == null) {
					cachedScrollRect = GetComponent<ScrollRect>();
				}
				return cachedScrollRect;
			}
		}

		protected virtual float CellHeightAtIndex(int index) {
			return 0.0f;
		}

		/// <summary>
		/// Rebuilds every cell from tableData. reload also scrolls back to the start of the list;
		/// otherwise the scroll position is kept.
		/// </summary>
		protected void UpdateContents(bool reload = true) {
			foreach (var cell in cells) {
				cell.Dispose();
				Destroy(cell.gameObject);
			}
			cells.Clear();

			var content = CachedScrollRect.content;
			var y = 0.0f;
			for (int i = 0; i < tableData.Count; i++) {
				var obj = Instantiate(cellBase);
				obj.transform.SetParent(content, false);
				obj.SetActive(true);
				var cell = obj.GetComponent<TableViewCell<T>>();
				cell.DataIndex = i;
				cell.Height = CellHeightAtIndex(i);
				cell.Top = new Vector2(0.0f, -y);
				y += cell.Height;
				cell.UpdateContent(tableData[i]);
				cells.Add(cell);
			}

			var size = content.sizeDelta;
			size.y = y;
			content.sizeDelta = size;

			if (reload) {
				CachedScrollRect.verticalNormalizedPosition = inverse ? 0.0f : 1.0f;
			}
		}
	}
}
