/*
 * Clicking adds numCoins to the player's CoinPurse and then hides this button's parent object.
 */
using UnityEngine;

public class AddCoinsButtonController : MonoBehaviour 
{
    public int numCoins;

    public void OnButtonClicked()
    {
        PlayerSingleton.Instance.GetComponent<CoinPurse>().ModifyModelCoins(numCoins, false);
        transform.parent.gameObject.SetActive(false);
    }
}
