/*
 * Fits a string into a UI Text's rect. It lays the text out at the rect's size and cuts it to the
 * visible characters plus an ellipsis when it does not fit.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Shared {
	/// <summary>
	/// Text拡張
	/// </summary>
	public static class TextExtensions {
		/// <summary>
		/// 表示域を超えている場合は文末に…を付けてくれる
		/// </summary>
		public static void SetTextWithOmission(this Text component, string text) {
			// This is set first because GetGenerationSettings copies the component's overflow mode
			// into the layout used below.
			component.horizontalOverflow = HorizontalWrapMode.Wrap;
			var textGenerator = new TextGenerator();
			var rectTransform = component.GetComponent<RectTransform>();
			var generationSettings = component.GetGenerationSettings(rectTransform.rect.size);
			textGenerator.Populate(text, generationSettings);
			if (text.Length > textGenerator.characterCountVisible) {
				component.text = text.Substring(0, textGenerator.characterCountVisible) + "…"; 
			} else {
				component.text = text;
			}
		}
	}
}
