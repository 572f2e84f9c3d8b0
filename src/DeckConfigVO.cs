/*
 * Holds per-deck presentation settings as inspector fields, with no behavior.
 */
using UnityEngine;

public class DeckConfigVO : MonoBehaviour {
	public string deckName;
	public GameObject deckArtPrefab;
	public GameObject gameBackgroundPrefab;
	public int[] levelTiers;
	public ColorPalette ColorPalette;
    public float starScale = 1f;
}
