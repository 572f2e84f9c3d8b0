using UnityEngine;

/// <summary>
/// Writes a coin amount into the TextMesh on this object through Format.
/// </summary>
public class ScoreText : MonoBehaviour
{
    public string Format = "{0}";

    public void SetScore(int score)
    {
        TextMesh text = GetComponent<TextMesh>();
        if (text != null)
        {
            text.text = string.Format(Format, score);
        }
    }
}
