/*
 * Keeps a snapping scroll view of pages in step with a toggle group, one toggle per page.
 * CreatePage instantiates a page under the scroll content and a toggle under the group, and
 * appends both to parallel lists, so one index names a matching page and toggle. A page change
 * from the snap turns that index's toggle on. Turning a toggle on asks the snap to move to that
 * toggle's page. The isOn check stops the two handlers from triggering each other again.
 * ClearPages destroys both sets and empties the lists.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using Core;

namespace Shared {
	/// <summary>
	/// ScrollSnapとToggleGroupで構成されたScrollView
	/// ScrollViewのContentには個数分のpagePrefabがつまれる
	/// また、ScrollViewの下にはToggleGroupのtogglePrefabが代入される
	/// </summary>
	public class ToggledScrollView<T> : BaseScript where T : BaseScript {
		public delegate void ToggleValueChange(Toggle toggle);

		public event ToggleValueChange onToggleValueChange;

		/* 各アセットを代入するための変数 */
		[SerializeField]
		private ScrollSnap _scrollSnap; //スクロールとページチェンジが管理してくれる
		[SerializeField]
		private GameObject _pagePrefab;
		[SerializeField]
		private GameObject _togglePrefab;
		[SerializeField]
		private ToggleGroup _toggleGroup;

		// pageとtoggleのゲームオブジェクト
		[SerializeField]
		private List<T> _pages;

		[SerializeField]
		private List<Toggle> _toggles;

		protected override void Start() {
			// Removing before adding leaves exactly one registration even if this runs more than
			// once.
			_scrollSnap.onPageChange -= OnPageChange;
			_scrollSnap.onPageChange += OnPageChange;
		}

		public override void Dispose() {
			ClearPages();
		}

		
		protected void ClearPages() {
			foreach (T t in _pages) {
				t.Dispose();
				Destroy(t.gameObject);
			}
			
			foreach(var t in _toggles) {
				Destroy(t.gameObject);
			}
			
			_pages.Clear();
			_toggles.Clear();
		}

		protected T CreatePage(int index) {
			T page = _scrollSnap.GetComponent<ScrollRect>().content.gameObject.AddPrefab<T>(_pagePrefab);
			_pages.Add(page);
			var toggle = _toggleGroup.gameObject.AddPrefab<Toggle>(_togglePrefab);
			// Each toggle captures its own index, so it always moves to the page it was created
			// with. Listeners hear every value change, but only turning a toggle on changes the
			// page.
			toggle.SetListener(isOn => {
				OnToggleValueChange(isOn, index, toggle);
			});
			toggle.group = _toggleGroup;
			
			ConfigureToggle(index, toggle);
			_toggles.Add(toggle);
			return page;
		}
		
		protected virtual void ConfigureToggle(int index, Toggle toggle) {
			
		}

		/// <summary>
		/// 最初のページを表示する
		/// </summary>
		public void ShowFirstPage() {
			ChangePage(0);
		}
		
		protected void ChangePage(int index) {
			_scrollSnap.ChangePage(index);
		}
		
		// ページが変更された時の処理
		private void OnPageChange(int page) {
			// The snap's page index is used directly on _toggles, so it must be below the number
			// of pages created.
			Toggle t = _toggles[page];
			if (t.isOn) return;
			t.isOn = true;
		}

		// toggleが変更された時の処理
		private void OnToggleValueChange(bool isOn, int idx, Toggle toggle) {
			onToggleValueChange?.Invoke(toggle);
			if (!isOn) return;
			ChangePage(idx);
		}

		/// <summary>
		/// 生成したページを配列取得する
		/// </summary>
		public List<T> GetAllPages() {
			return _pages;
		}

		/// <summary>
		/// 選択中のページを取得する
		/// </summary>
		public T GetCurrentPage() {
			// CurrentPage from the snap indexes _pages, which holds pages in creation order.
			return _pages[_scrollSnap.CurrentPage()];
		}
	}
}
