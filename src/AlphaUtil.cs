using UnityEngine;

/// <summary>
/// Alpha helpers over ColorUtil's notion of an object's colour; RGB is kept.
/// </summary>
public static class AlphaUtil
{
	/// <summary>
	/// The object's own alpha; 1 when it has nothing coloured.
	/// </summary>
	public static float GetAlpha(GameObject obj)
	{
		Color color;
		return ColorUtil.TryGetOwnColor(obj, out color) ? color.a : 1f;
	}

	public static void SetAlpha(GameObject obj, float alpha, bool recursive = false)
	{
		Color color;
		if (ColorUtil.TryGetOwnColor(obj, out color))
		{
			color.a = alpha;
			ColorUtil.SetOwnColor(obj, color);
		}
		if (recursive)
		{
			for (int i = 0; i < obj.transform.childCount; i++)
			{
				SetAlpha(obj.transform.GetChild(i).gameObject, alpha, true);
			}
		}
	}
}
