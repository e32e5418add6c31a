using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// UIコンポーネント拡張
/// </summary>
public static class ComponentExtensions {
	/// <summary>
	/// リスナーを差し替える(前のリスナーは外す)
	/// </summary>
	public static void SetListener(this Button self, UnityAction call) {
		self.onClick.RemoveAllListeners();
		self.onClick.AddListener(call);
	}

	public static void SetListener(this Toggle self, UnityAction<bool> call) {
		self.onValueChanged.RemoveAllListeners();
		self.onValueChanged.AddListener(call);
	}

	/// <summary>
	/// Same as above, for calls that write the value type out (SetListener&lt;bool&gt;).
	/// </summary>
	public static void SetListener<T>(this Toggle self, UnityAction<T> call) {
		self.SetListener(call as UnityAction<bool>);
	}

	public static void SetInteractable(this Selectable self, bool value) {
		self.interactable = value;
	}

	/// <summary>
	/// ボタンの子のTextに表示する
	/// </summary>
	public static void SetText(this Button self, string text) {
		self.GetComponentInChildren<Text>().text = text;
	}
}
