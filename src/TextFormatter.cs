using UnityEngine;

/// <summary>
/// Writes Format, filled with the given values, into its text meshes (or into the TextMesh on
/// the same object when none are listed).
/// </summary>
public class TextFormatter : MonoBehaviour
{
	public string Format = "{0}";
	public TextMesh[] Meshes;

	public void SetTextByParams(params object[] args)
	{
		string text = string.Format(Format, args);
		if (Meshes != null && Meshes.Length > 0)
		{
			foreach (TextMesh mesh in Meshes)
			{
				mesh.text = text;
			}
		}
		else
		{
			TextMesh mesh = GetComponent<TextMesh>();
			if (mesh != null)
			{
				mesh.text = text;
			}
		}
	}
}
