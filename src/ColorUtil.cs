using System;
using System.Globalization;
using UnityEngine;

/// <summary>
/// Colour helpers. An object's colour is its SpriteRenderer's colour, else its TextMesh's, else
/// its renderer material's "_Color".
/// </summary>
public static class ColorUtil
{
	private const string MaterialColorName = "_Color";

	/// <summary>
	/// Sets the whole colour, alpha included, on the object and, when recursive, on all its
	/// descendants.
	/// </summary>
	public static void SetColor(GameObject obj, Color color, bool recursive = false)
	{
		SetOwnColor(obj, color);
		if (recursive)
		{
			for (int i = 0; i < obj.transform.childCount; i++)
			{
				SetColor(obj.transform.GetChild(i).gameObject, color, true);
			}
		}
	}

	/// <summary>
	/// Per-channel blend: each channel of t weighs its own channel of a and b.
	/// </summary>
	public static Color Lerp(Color a, Color b, Color t)
	{
		return new Color(Mathf.Lerp(a.r, b.r, t.r), Mathf.Lerp(a.g, b.g, t.g), Mathf.Lerp(a.b, b.b, t.b), Mathf.Lerp(a.a, b.a, t.a));
	}

	/// <summary>
	/// Reads "RRGGBB" or "RRGGBBAA", with or without a leading '#'.
	/// </summary>
	public static Color FromHex(string hex)
	{
		string digits = hex.Trim().TrimStart('#');
		if (digits.Length != 6 && digits.Length != 8)
		{
			throw new FormatException("Not a hex colour: " + hex);
		}
		uint value = uint.Parse(digits, NumberStyles.HexNumber, CultureInfo.InvariantCulture);
		if (digits.Length == 6)
		{
			value = (value << 8) | 0xFF;
		}
		return new Color(((value >> 24) & 0xFF) / 255f, ((value >> 16) & 0xFF) / 255f, ((value >> 8) & 0xFF) / 255f, (value & 0xFF) / 255f);
	}

	/// <summary>
	/// The object's own colour; false when it has nothing coloured.
	/// </summary>
	internal static bool TryGetOwnColor(GameObject obj, out Color color)
	{
		SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
		TextMesh text = obj.GetComponent<TextMesh>();
		Renderer renderer = obj.GetComponent<Renderer>();
		if (sprite != null)
		{
			color = sprite.color;
		}
		else if (text != null)
		{
			color = text.color;
		}
		else if (renderer != null && renderer.material != null)
		{
			color = renderer.material.GetColor(MaterialColorName);
		}
		else
		{
			color = Color.white;
			return false;
		}
		return true;
	}

	internal static void SetOwnColor(GameObject obj, Color color)
	{
		SpriteRenderer sprite = obj.GetComponent<SpriteRenderer>();
		TextMesh text = obj.GetComponent<TextMesh>();
		Renderer renderer = obj.GetComponent<Renderer>();
		if (sprite != null)
		{
			sprite.color = color;
		}
		else if (text != null)
		{
			text.color = color;
		}
		else if (renderer != null && renderer.material != null)
		{
			renderer.material.SetColor(MaterialColorName, color);
		}
	}
}
