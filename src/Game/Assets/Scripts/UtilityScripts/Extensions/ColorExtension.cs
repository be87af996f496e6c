using UnityEngine;

public static class ColorExtension
{
	/// <summary>
	/// "RRGGBB", as rich text color tags take it.
	/// </summary>
	public static string ToHexStringRGB(this Color32 color)
	{
		return string.Format("{0:X2}{1:X2}{2:X2}", color.r, color.g, color.b);
	}

	/// <summary>
	/// "RRGGBBAA", as rich text color tags take it.
	/// </summary>
	public static string ToHexStringRGBA(this Color32 color)
	{
		return string.Format("{0:X2}{1:X2}{2:X2}{3:X2}", color.r, color.g, color.b, color.a);
	}
}
