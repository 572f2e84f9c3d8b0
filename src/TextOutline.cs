/*
 * Draws an outline around a TextMesh by keeping eight copies of the text behind it, each nudged a
 * set number of screen pixels in one of eight directions. Start builds the copies and their
 * materials, and LateUpdate rebuilds them whenever a dirty flag is set. That flag is raised by
 * changes to text, font size or outline color, by OnEnable, by the tracked transform's Changed
 * event, or by OnPixelSnap. Each refresh copies the text's settings onto every copy and places it
 * through the main camera's screen space, so the offsets stay the same size in pixels whatever the
 * camera's zoom.
 */
using UnityEngine;
using System.Collections.Generic;

public class TextOutline : MonoBehaviour
{
    public float pixelSize = 1.0f;
    public Color outlineColor = Color.black;
    public bool resolutionDependant = false;
    public int doubleResolution = 1024;
    public float outlineZOffset = 0.01f;
    public int outlineOrderOffset = 0;
    public bool roundCornerOffsets = true;
    public TransformChangeTracker TransformTracker;

    private TextMesh textMesh;
    private MeshRenderer meshRenderer;
    private string lastText;
    private Color lastColor;
    private int lastSize;
    private List<TextMesh> outlines = new List<TextMesh>();
    private bool initialized = false;
    private bool dirty = false;

    void Awake()
    {
        textMesh = GetComponent<TextMesh>();
        meshRenderer = GetComponent<MeshRenderer>();
    }

    void Start()
    {
        // Reading the text's material below instances it; AutoDestroyMaterial frees that instance.
        AutoDestroyMaterial.Attach(gameObject);
        // Eight copies, one for each direction GetOffset returns; any other count would repeat
        // directions, since GetOffset wraps with i % 8.
        for (int i = 0; i < 8; i++)
        {
            GameObject o = new GameObject("outline", typeof(TextMesh));
            o.transform.parent = transform;
            o.transform.localScale = new Vector3(1, 1, 1);
            o.transform.position = transform.position;
            o.transform.rotation = transform.rotation;
            outlines.Add(o.GetComponent<TextMesh>());
            MeshRenderer r = o.GetComponent<MeshRenderer>();
            // Each copy gets its own material built from the text's, so setting a copy's color
            // does not change the text itself.
            r.material = new Material(meshRenderer.material);
            r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
            r.receiveShadows = false;
            r.sortingOrder = meshRenderer.sortingOrder + outlineOrderOffset;
            r.sortingLayerName = meshRenderer.sortingLayerName;
        }

        if (TransformTracker != null)
        {
            TransformTracker.Changed += OnTransformChanged;
        }

        dirty = true;
        initialized = true;
    }

    void OnEnable()
    {
        // OnEnable runs before Start on the first enable, when the copies don't yet exist; Start
        // raises the flag itself, so this only matters on later re-enables.
        if (initialized)
        {
            dirty = true;
        }
    }

    void OnDestroy()
    {
        if (TransformTracker != null)
        {
            TransformTracker.Changed -= OnTransformChanged;
        }

        // The copies' materials were made in Start and are not freed with their objects.
        foreach (TextMesh outline in outlines)
        {
            Destroy(outline.GetComponent<MeshRenderer>().sharedMaterial);
        }
    }

    void LateUpdate()
    {
        // Only text, font size and outline color are watched here, so changes to other properties
        // such as font, alignment or text alpha only show after something else raises the flag.
        if (textMesh.text != lastText || textMesh.fontSize != lastSize || outlineColor != lastColor)
        {
            dirty = true;
        }

        if (dirty)
        {
            dirty = false;
            UpdateOutlines();
        }
    }

    private void OnTransformChanged(object sender, System.EventArgs e)
    {
        dirty = true;
    }

    void OnPixelSnap()
    {
        dirty = true;
    }

    private void UpdateOutlines()
    {
        // Needs a camera tagged MainCamera; the offsets are applied in that camera's screen space
        // and converted back to world space.
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);

        Color color = outlineColor;
        // The outline fades with the text: with 8 copies the exponent is 2, so text alpha 0.5
        // scales the outline alpha by 0.25. The copies overlap, which makes a higher alpha look
        // more solid than a single copy would.
        color.a *= Mathf.Pow(textMesh.color.a, outlines.Count / 4.0f);

        for (int i = 0; i < this.outlines.Count; i++)
        {
            TextMesh outlineText = this.outlines[i];
            outlineText.color = color;
            outlineText.text = textMesh.text;
            outlineText.alignment = textMesh.alignment;
            outlineText.anchor = textMesh.anchor;
            outlineText.characterSize = textMesh.characterSize;
            outlineText.font = textMesh.font;
            outlineText.fontSize = textMesh.fontSize;
            outlineText.fontStyle = textMesh.fontStyle;
            outlineText.richText = textMesh.richText;
            outlineText.tabSize = textMesh.tabSize;
            outlineText.lineSpacing = textMesh.lineSpacing;
            outlineText.offsetZ = textMesh.offsetZ;

            // For example, with resolutionDependant on and doubleResolution 1024, a
            // 1920-pixel-wide screen doubles the offset to 2 × pixelSize.
            bool useDoubleRes = resolutionDependant && (Screen.width > doubleResolution || Screen.height > doubleResolution);
            Vector3 endPos = GetOffset(i) * (useDoubleRes ? 2.0f * pixelSize : pixelSize);
            Vector3 worldPoint = Camera.main.ScreenToWorldPoint(screenPoint + endPos);
            outlineText.transform.position = worldPoint;
            // The depth that ScreenToWorldPoint gave is replaced here with the text's z plus
            // outlineZOffset.
            outlineText.transform.SetZ(transform.position.z + outlineZOffset, false);

            MeshRenderer meshRenderer = outlineText.GetComponent<MeshRenderer>();
            // Sorting order and layer are copied again on every refresh, so the copies follow
            // later changes to the text's sorting.
            meshRenderer.sortingOrder = this.meshRenderer.sortingOrder + outlineOrderOffset;
            meshRenderer.sortingLayerName = this.meshRenderer.sortingLayerName;
        }

        lastText = textMesh.text;
        lastColor = outlineColor;
        lastSize = textMesh.fontSize;
    }

    private Vector3 GetOffset(int i)
    {
        // 0.707 is about 1/√2, so the diagonal offsets are about as long as the straight ones and
        // the outline looks round rather than square.
        float roundCornerFactor = roundCornerOffsets ? 0.707f : 1.0f;
        // Directions go clockwise from straight up, with y pointing up on the screen: up,
        // up-right, right, down-right, down, down-left, left, up-left.
        switch (i % 8)
        {
            case 0:
                return new Vector3(0, 1, 0);
            case 1:
                return new Vector3(roundCornerFactor, roundCornerFactor, 0);
            case 2:
                return new Vector3(1, 0, 0);
            case 3:
                return new Vector3(roundCornerFactor, -1 * roundCornerFactor, 0);
            case 4:
                return new Vector3(0, -1, 0);
            case 5:
                return new Vector3(-1 * roundCornerFactor, -1 * roundCornerFactor, 0);
            case 6:
                return new Vector3(-1, 0, 0);
            case 7:
                return new Vector3(-1 * roundCornerFactor, roundCornerFactor, 0);
            default:
                return Vector3.zero;
        }
    }
}
