/*
 * For ranks Ace through King, shows the sprite of the first Suits entry that matches the suit and
 * tints the object with its colour. Other ranks only clear the sprite and keep the previous tint.
 */
using UnityEngine;
using System;
using System.Linq;

public class CardSuitController : CardViewController
{
	[Serializable]
	public class ImageEntry
	{
		public CardSuit Suit;
		public Sprite Image;
		public Color SuitColor;
	}
	
	public ImageEntry[] Suits;
	
	
	public SpriteRenderer spriteRenderer;
	
	Color suitColor;
	
	/// <summary>
	/// Used and unused both return the suit colour, so SetUsedState never changes a suit's tint.
	/// </summary>
	public override Color UnusedColor {
		get {
			return suitColor;
		}
	}

	public override Color UsedColor {
		get {
			return suitColor;
		}
	}

	public override void SetCardType(CardRank rank, CardSuit suit)
	{
		if (rank >= CardRank.Ace && rank <= CardRank.King)
		{
			var suitEntry = Suits.FirstOrDefault(i => i.Suit == suit);
			spriteRenderer.sprite = (suitEntry != null)? suitEntry.Image : null;
			// With no matching entry, the sprite is cleared and the tint falls back to white.
			suitColor = (suitEntry != null)? suitEntry.SuitColor : Color.white;
			ColorUtil.SetColor(gameObject, suitColor, false);
		}
		else
		{
			this.spriteRenderer.sprite = null;
		}
		
		base.SetCardType(rank, suit);
	}
}
