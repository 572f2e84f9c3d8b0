using UnityEngine;

/// <summary>
/// Shows a coin amount with digit sprites: Places[0] is the ones digit, Places[1] the tens and so
/// on. Places above the number's highest digit are hidden.
/// </summary>
public class ScoreSprite : MonoBehaviour
{
    public Sprite[] Digits = new Sprite[0];
    public SpriteRenderer[] Places = new SpriteRenderer[0];

    public void SetScore(int score)
    {
        int rest = Mathf.Max(0, score);
        for (int i = 0; i < Places.Length; i++)
        {
            int digit = rest % 10;
            bool shown = i == 0 || rest > 0;
            Places[i].gameObject.SetActive(shown);
            if (shown && digit < Digits.Length)
            {
                Places[i].sprite = Digits[digit];
            }
            rest /= 10;
        }
    }
}
