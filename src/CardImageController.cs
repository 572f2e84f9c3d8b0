/*
 * Shows a card's face by rank and suit. Rank value 0 spawns a suit character prefab under this
 * object, and any other rank looks up a sprite in Images and colors it. Colored cards take their
 * suit's tint, which is kept and multiplied into the used and unused colors. Black-and-white cards
 * are painted white above rank value 13 and black otherwise, with alpha preserved, and
 * SetUsedState repeats that painting after the base call.
 */
using UnityEngine;
using System;
using System.Linq;

public class CardImageController : CardViewController 
{
	[Serializable]
	public class ImageEntry 
	{
		public CardRank Rank;
		public Sprite Image;
        public bool UseBlackAndWhite;
	}

    [Serializable]
    public class CharacterEntry
    {
        public CardSuit Suit;
        public GameObject CharacterPrefab;
        public Vector3 Offset;
    }

    [Serializable]
    public class SuitEntry
    {
        public CardSuit Suit;
        public Color Color;
    }

    public ImageEntry[] Images;
    public CharacterEntry[] CharacterPrefabs;
	
	public SpriteRenderer spriteRenderer;

	public Color	unusedColor;
    public Color    usedColor;

	public bool 	UseBlackAndWhite;
	public SuitEntry[] SuitColors;

	private Color 	lastSuitColor = Color.white;
	
	public override Color UnusedColor
	{
		get 
		{
			// Multiplication is per channel: unusedColor (1, 1, 1, 0.5) times a red suit (1, 0, 0,
			// 1) gives (1, 0, 0, 0.5).
			Color color = unusedColor * lastSuitColor;
			return color;
		}
	}
	
	public override Color UsedColor
	{
		get 
		{
			Color color = usedColor * lastSuitColor;
			return color;
		}
	}

    public GameObject CurrentCharacter { get; private set; }
    public CardRank CurrentRank { get; private set; }

    public override void SetCardType(CardRank rank, CardSuit suit)
    {
        CurrentRank = rank;

        // Rank value 0 uses a character instead of a sprite; every other value clears any existing
        // character first.
        if ((int)rank == 0)
        {
            ShowCharacter(suit);
        }
        else
        {
            if (CurrentCharacter != null)
            {
                Destroy(CurrentCharacter);
            }

            ImageEntry entry = Images.FirstOrDefault(i => i.Rank == rank);
            if (entry != null)
            {
                spriteRenderer.sprite = entry.Image;

                if(UseBlackAndWhite ||  entry.UseBlackAndWhite)
                {
                    // SetColor replaces the whole color including alpha, so alpha is read first
                    // and written back afterwards.
                    float alpha = AlphaUtil.GetAlpha(gameObject);
                    
                    if((int)rank > 13) {
                        ColorUtil.SetColor(gameObject, Color.white);
                    }
                    else {
                        ColorUtil.SetColor(gameObject, Color.black);
                    }

                    AlphaUtil.SetAlpha(gameObject, alpha);
                }
                else
                {
                    // When no suit entry matches, the color and lastSuitColor keep their previous
                    // values.
                    SuitEntry entry2 = SuitColors.FirstOrDefault(x => x.Suit == suit);
                    if (entry2 != null)
                    {
                        ColorUtil.SetColor(gameObject, entry2.Color);
						lastSuitColor = entry2.Color;
                    }
                }
            }
            else
            {
                // With no image entry for the rank, the sprite is cleared and the colors are left
                // as they were.
                spriteRenderer.sprite = null;
            }
        }

        base.SetCardType(rank, suit);
    }

	public override void SetUsedState (bool used, bool resetStart)
	{
		base.SetUsedState (used, resetStart);

        // CurrentRank comes from the last SetCardType call; character cards are skipped.
        if ((int)CurrentRank != 0)
        {
            ImageEntry entry = Images.FirstOrDefault(i => i.Rank == CurrentRank);
            if (entry != null)
            {
                if(UseBlackAndWhite ||  entry.UseBlackAndWhite)
                {
                    float alpha = AlphaUtil.GetAlpha(gameObject);

                    if((int)CurrentRank > 13) {
                        ColorUtil.SetColor(gameObject, Color.white);
                    }
                    else {
                        ColorUtil.SetColor(gameObject, Color.black);
                    }
                    
                    AlphaUtil.SetAlpha(gameObject, alpha);
                }
            }
        }
	}

    private void ShowCharacter(CardSuit suit)
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.sprite = null;
        }

        if (CurrentCharacter != null)
        {
            Destroy(CurrentCharacter);
        }

        foreach (CharacterEntry entry in CharacterPrefabs)
        {
            if (entry.Suit == suit && entry.CharacterPrefab != null)
            {
                // The instance is created at this transform, parented to it, then moved by Offset
                // along its own axes.
                CurrentCharacter = Instantiate(entry.CharacterPrefab, transform.position, transform.rotation) as GameObject;
                CurrentCharacter.transform.parent = transform;
                CurrentCharacter.transform.Translate(entry.Offset);
            }
        }
    }
}
