/*
 * Helpers on Unity objects that toggle a component's GameObject, find a descendant by name,
 * instantiate a prefab under a parent, and destroy children.
 */
using UnityEngine;

/// <summary>
/// GameObject拡張
/// </summary>
public static class GameObjectExtensions {
	/// <summary>
	/// コンポーネントのGameObjectの表示を切り替える
	/// </summary>
	public static void SetActive(this Component self, bool value) {
		self.gameObject.SetActive(value);
	}

	/// <summary>
	/// 名前で子孫を探す(自分自身も含む)
	/// </summary>
	public static GameObject FindDeep(this GameObject self, string name, bool includeInactive = true) {
		// Depth first, in hierarchy order; the first match wins when names repeat.
		foreach (var child in self.GetComponentsInChildren<Transform>(includeInactive)) {
			if (child.name == name) {
				return child.gameObject;
			}
		}
		return null;
	}

	public static T FindDeep<T>(this GameObject self, string name, bool includeInactive = true) where T : Component {
		var target = self.FindDeep(name, includeInactive);
		// Returns null both when no object has the name and when the found object lacks a T.
		return target == null ? null : target.GetComponent<T>();
	}

	/// <summary>
	/// prefabを子として生成する(ローカルの配置を保つ)
	/// </summary>
	public static GameObject AddPrefab(this GameObject self, GameObject prefab) {
		var obj = Object.Instantiate(prefab);
		// Passing false keeps the prefab's local position, rotation and scale relative to the new
		// parent, instead of adjusting them to hold its world pose.
		obj.transform.SetParent(self.transform, false);
		return obj;
	}

	public static T AddPrefab<T>(this GameObject self, GameObject prefab) {
		return self.AddPrefab(prefab).GetComponent<T>();
	}

	/// <summary>
	/// 子をすべて削除する(Destroyはフレームの終わりに反映される)
	/// </summary>
	public static void RemoveAll(this GameObject self) {
		// Because each destruction waits, childCount and the hierarchy are unchanged right after
		// this call returns.
		foreach (Transform child in self.transform) {
			Object.Destroy(child.gameObject);
		}
	}

	/// <summary>
	/// Tを持つ子孫をすべて削除する
	/// </summary>
	public static void RemoveAll<T>(this GameObject self, bool includeInactive = false) where T : Component {
		// GetComponentsInChildren also returns self, so if this object has a T it destroys itself
		// too.
		foreach (var component in self.GetComponentsInChildren<T>(includeInactive)) {
			Object.Destroy(component.gameObject);
		}
	}

	public static RectTransform GetRectTransform(this GameObject self) {
		// Returns null when the object has no RectTransform, as with non-UI objects.
		return self.GetComponent<RectTransform>();
	}
}
