/*
 * Keeps one component's color in step with the current deck palette's entry for the chosen
 * ColorType. Start caches the player progression and applies the color once. Update reads the
 * palette every frame and reapplies only when the color differs from the last one applied.
 * SetRendererColor updates only the first target it finds, in this order: TextMesh,
 * ParticleSystem, SpriteRenderer, MaterialColor, and otherwise the renderer material's
 * "_TintColor".
 */
using UnityEngine;

public class DeckColorPaletteController : MonoBehaviour
{
    public ColorPalette.ColorType type;
    /// <summary>
    /// When false, the target keeps its current alpha and only the RGB values come from the
    /// palette.
    /// </summary>
    public bool overrideAlpha = true;
    /// <summary>
    /// When true, a particle start-color change also clears the live particles, so none remain in
    /// the previous color.
    /// </summary>
    public bool resimulateParticles;
    private PlayerProgression progression;
    private Color lastColor;

    private void Start()
    {
        this.progression = PlayerSingleton.Instance.GetComponent<PlayerProgression>();
        Color deckColor = this.DeckColor;
        this.SetRendererColor(deckColor);
        this.lastColor = deckColor;
    }

    private void Update()
    {
        Color deckColor = this.DeckColor;
        // Comparing with lastColor avoids rewriting the color, and clearing particles, on every
        // frame.
        if (!(deckColor != this.lastColor))
            return;
        this.SetRendererColor(deckColor);
        this.lastColor = deckColor;
    }

    private Color DeckColor
    {
        get
        {
            return this.progression.currentDeck.ColorPalette.GetColor(this.type);
        }
    }

    protected virtual void SetRendererColor(Color color)
    {
        if ((Object) this.GetComponent<TextMesh>() != (Object) null)
        {
            TextMesh component = this.GetComponent<TextMesh>();
            if (!this.overrideAlpha)
                color.a = component.color.a;
            component.color = color;
        }
        else if ((Object) this.GetComponent<ParticleSystem>() != (Object) null)
        {
            ParticleSystem component = this.GetComponent<ParticleSystem>();
            if (!this.overrideAlpha)
                color.a = component.startColor.a;
            component.startColor = color;
            if (!this.resimulateParticles)
                return;
            this.GetComponent<ParticleSystem>().Clear();
        }
        else if (this.GetComponent<Renderer>() is SpriteRenderer)
        {
            SpriteRenderer component = this.GetComponent<Renderer>() as SpriteRenderer;
            if (!this.overrideAlpha)
                color.a = component.color.a;
            component.color = color;
        }
        else if ((Object) this.GetComponent<MaterialColor>() != (Object) null)
        {
            this.GetComponent<MaterialColor>().color = color;
        }
        else
        {
            // The existing tint is read first so its alpha survives when overrideAlpha is false;
            // only RGB is always replaced.
            Color color1 = this.GetComponent<Renderer>().material.GetColor("_TintColor");
            color1.r = color.r;
            color1.b = color.b;
            color1.g = color.g;
            if (this.overrideAlpha)
                color1.a = color.a;
            this.GetComponent<Renderer>().material.SetColor("_TintColor", color1);
        }
    }
}
