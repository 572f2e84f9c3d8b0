/*
 * Holds inspector data for a bundle of decks: its decks, display objects, palette and a 5000-coin
 * default cost.
 */
using UnityEngine;

public class DeckPack : MonoBehaviour
{
    public string Name;
    public DeckConfigVO[] Decks;
    public GameObject UnpurchasedPrefab;
    public string[] AlternateUnlockNames;
    public int CoinsCost = 5000;
    public string CoinsCostRuntimeKey = "DeckPackCost";
    public ColorPalette ColorPalette;
    public DeckPackDisplay DeckPackUI;
}
