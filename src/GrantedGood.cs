/*
 * Describes one granted item: a deck pack, coins or stars, with an optional subtype (stars may be
 * relative or absolute) and a quantity.
 */
using System;
using UnityEngine;

[Serializable]
public class GrantedGood {
	public static readonly string TYPE_DECK = "DeckPack";
	public static readonly string TYPE_COINS = "Coins";
	public static readonly string TYPE_STARS = "Stars";

	public static readonly string SUBTYPE_STARS_RELATIVE = "Relative";
	public static readonly string SUBTYPE_STARS_ABSOLUTE = "Absolute";

	public string ID;
	public string Type;
	public string Subtype;
	public int Quantity;

	/// <summary>
	/// Subtype defaults to empty and quantity to one.
	/// </summary>
	public GrantedGood(string id, string type, string subtype = "", int quantity = 1) {
		this.ID = id;
		this.Type = type;
		this.Subtype = subtype;
		this.Quantity = quantity;
	}
}
