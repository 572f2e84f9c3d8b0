/*
 * The write-only Amount pushes the same number to every assigned TextFormatter through
 * SetTextByParams.
 */
using UnityEngine;

public class CoinAmountFeedbackController : MonoBehaviour
{
    public TextFormatter[] Texts;

    public int Amount
    {
        set
        {
            foreach (var text in Texts)
            {
                text.SetTextByParams(value);
            }
        }
    }
}
