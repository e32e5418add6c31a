/*
 * Sets the Image that FindDeep returns for "Image" under a toggle to one colour when on and
 * another when off; if none is found, nothing changes.
 */
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// UI.Toggle拡張
/// </summary>
public static class ToggleExtensions {
	public static void SetToggleLabelColor (this Toggle toggle) {
		var image = toggle.gameObject.FindDeep<Image>("Image");
		if (image != null) {
			image.color = (toggle.isOn) ? ColorExtensions.ToColor(0xFFFFFFFFu) : ColorExtensions.ToColor(0x323232FFu);
		}
	}
}
