using UnityEngine;

/// <summary>
/// uint -> Color
/// </summary>
public static class ColorExtensions {
	/// <summary>
	/// Reads the value as 0xRRGGBBAA, e.g. 0xFF0000FF is opaque red.
	/// </summary>
	public static Color ToColor (this uint rgba) {
		return new Color32((byte)(rgba >> 24), (byte)(rgba >> 16), (byte)(rgba >> 8), (byte)rgba);
	}

	/// <summary>
	/// For literals such as 0x323232FF, which fit in an int and so are typed int.
	/// </summary>
	public static Color ToColor (this int rgba) {
		return ((uint)rgba).ToColor();
	}
}
