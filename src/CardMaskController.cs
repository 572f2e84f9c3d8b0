using UnityEngine;
using System.Linq;

/// <summary>
/// Controls the masks setup on cards.  The reason for the input mask is
/// so the card numbers don't show through animation transitions.  A
/// separate mask is provided for the multiplier to avoid the multiplier
/// numbers showing under the main card number.
/// </summary>
public class CardMaskController : MonoBehaviour
{
    public SpriteRenderer CardMask;
    public SpriteRenderer MultiplierMask;

    public GameObject[] Multipliers;

    /// <summary>
    /// Makes the multiplier mask only show when a multiplier is present.  This
    /// ensures multiplier animations can play over the card.
    /// </summary>
    public void UpdateMulitplierMaskVisibility()
    {
        // Throws if Multipliers or MultiplierMask is unassigned.
        MultiplierMask.gameObject.SetActive(Multipliers.Any(x => x.gameObject.activeInHierarchy));
    }

    /// <summary>
    /// Applies the specified alpha to the masks.
    /// </summary>
    /// <param name="alpha">The alpha to apply.</param>
    public void ApplyAlpha(float alpha)
    {
        var color = CardMask.color;
        color.a = alpha;
        CardMask.color = color;

        // Keeps each mask's own RGB and changes only its alpha.
        color = MultiplierMask.color;
        color.a = alpha;
        MultiplierMask.color = color;
    }
}
