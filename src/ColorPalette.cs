/*
 * Holds a themeable set of colors, all white until set, and returns one of them by color type.
 */
using UnityEngine;

public class ColorPalette: MonoBehaviour {
    public Color PrimaryColor = Color.white;
    public Color SecondaryColor = Color.white;
    public Color TertiaryColor = Color.white;
    public Color BuntingColor = Color.white;
    public Color BuntingStripeColor = Color.white;
    public Color CurtainStripeColor = Color.white;
    public Color CurtainBGStripeColor = Color.white;

    public Color UsedBoardCardColor = Color.white;
    public Color GlowBoardCardColor = Color.white;
    public Color AltGlowBoardCardColor = Color.white;

    public Color HeaderTextOutlineColor = Color.white;

    /// <summary>
    /// The enum's order plays no part in lookup; only the switch in GetColor ties each value to a
    /// field.
    /// </summary>
    public enum ColorType {
        Primary,
        Secondary,
        Tertiary,
        BuntingColor,
        BuntingStripeColor,
        CurtainStripe,
        CurtainBGStripe,
        UsedBoardCard,
        GlowBoardCard,
        AltGlowBoardCard,
        HeaderTextOutlineColor,
    }

    /// <summary>
    /// Each type maps to the field with the same role. Any value outside the listed cases falls
    /// back to PrimaryColor, so a type added without a case returns the primary color.
    /// </summary>
    public Color GetColor(ColorType type) {
        switch(type) {
            case ColorType.Primary:             return PrimaryColor;
            case ColorType.Secondary:           return SecondaryColor;
            case ColorType.Tertiary:            return TertiaryColor;
            case ColorType.BuntingColor:        return BuntingColor;
            case ColorType.BuntingStripeColor:  return BuntingStripeColor;
            case ColorType.CurtainStripe:       return CurtainStripeColor;
            case ColorType.CurtainBGStripe:     return CurtainBGStripeColor;
            case ColorType.UsedBoardCard:       return UsedBoardCardColor;
            case ColorType.GlowBoardCard:       return GlowBoardCardColor;
            case ColorType.AltGlowBoardCard:    return AltGlowBoardCardColor;
            case ColorType.HeaderTextOutlineColor: return HeaderTextOutlineColor;
            default: return PrimaryColor;
        }
    }
}
