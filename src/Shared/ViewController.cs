using UnityEngine;

namespace Shared {
	/// <summary>
	/// Base of list views and their cells; the RectTransform is looked up once and kept.
	/// </summary>
	public class ViewController : MonoBehaviour {

		private RectTransform cachedRectTransform;

		public RectTransform CachedRectTransform {
			get {
				if (cachedRectTransform == null) {
					cachedRectTransform = GetComponent<RectTransform>();
				}
				return cachedRectTransform;
			}
		}

		public void SetActive(bool b) {
			gameObject.SetActive(b);
		}
	}
}
