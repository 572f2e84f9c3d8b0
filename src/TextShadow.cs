/*
 * Adds a drop shadow to a TextMesh by creating one child copy of the text in its own color, moved
 * by a fixed screen-space offset. Start builds the copy and its material, and LateUpdate refreshes
 * it whenever a dirty flag is set. The flag is raised by changes to text, font size or shadow
 * color, by OnEnable, or by the tracked transform's Changed event. Each refresh copies the text's
 * settings onto the copy and places it through the main camera, so the offset is measured in
 * pixels.
 */
using UnityEngine;

public class TextShadow : MonoBehaviour
{
    public Color ShadowColor = Color.black;
    public Vector3 ShadowOffset = new Vector3();
    public float ShadowZOffset = 0.01f;
    public TransformChangeTracker TransformTracker;

    private TextMesh textMesh;
    private MeshRenderer meshRenderer;
    private string lastText;
    private int lastSize;
    private Color lastColor;
    private GameObject textMeshShadow;
    private MeshRenderer meshShadowRenderer;
    private bool dirty = false;

    void Start()
    {
        textMesh = GetComponent<TextMesh>();
        meshRenderer = GetComponent<MeshRenderer>();
        textMeshShadow = new GameObject("TextShadow", typeof(TextMesh));
        textMeshShadow.transform.parent = transform;
        textMeshShadow.transform.localScale = new Vector3(1, 1, 1);
        textMeshShadow.transform.position = transform.position;
        textMeshShadow.transform.rotation = transform.rotation;
        meshShadowRenderer = textMeshShadow.GetComponent<MeshRenderer>();
        // Reading the text's material instances it; AutoDestroyMaterial frees that instance.
        AutoDestroyMaterial.Attach(gameObject);
        // The shadow gets its own material built from the text's, so recoloring the shadow leaves
        // the text's color alone.
        meshShadowRenderer.material = new Material(meshRenderer.material);
        meshShadowRenderer.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
        meshShadowRenderer.receiveShadows = false;
        meshShadowRenderer.sortingOrder = meshRenderer.sortingOrder;
        meshShadowRenderer.sortingLayerName = meshRenderer.sortingLayerName;

        lastText = textMesh.text;
        lastSize = textMesh.fontSize;
        // These are seeded here so the first LateUpdate sees no change; the first refresh still
        // happens because dirty is set below.
        lastColor = ShadowColor;

        if (TransformTracker != null)
        {
            TransformTracker.Changed += OnTransformChanged;
        }

        dirty = true;
    }

    void OnEnable()
    {
        // On the first enable this runs before Start, and Start sets the flag anyway; it matters
        // on later re-enables.
        dirty = true;
    }

    void OnDestroy()
    {
        if (TransformTracker != null)
        {
            TransformTracker.Changed -= OnTransformChanged;
        }

        // The copied material was made in Start and is not freed with the shadow object.
        if (meshShadowRenderer != null)
        {
            Destroy(meshShadowRenderer.sharedMaterial);
        }
    }

    void LateUpdate()
    {
        if (textMesh.text != lastText || textMesh.fontSize != lastSize || ShadowColor != lastColor)
        {
            dirty = true;
            // Unlike the outline, the watched values are recorded at detection time rather than
            // after the refresh.
            lastText = textMesh.text;
            lastSize = textMesh.fontSize;
            lastColor = ShadowColor;
        }

        if (dirty)
        {
            dirty = false;
            UpdateShadow();
        }
    }
    private void OnTransformChanged(object sender, System.EventArgs e)
    {
        dirty = true;
    }

    private void UpdateShadow()
    {
        dirty = false;
        Vector3 screenPoint = Camera.main.WorldToScreenPoint(transform.position);

        TextMesh outlineText = textMeshShadow.transform.GetComponent<TextMesh>();
        // ShadowColor is used as it is, so the shadow does not fade along with the text's alpha.
        outlineText.color = ShadowColor;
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

        Vector3 endPos = ShadowOffset;
        // ShadowOffset is added to a screen-space point, so it counts pixels. For example, (2, -2,
        // 0) puts the shadow 2 pixels right of the text and 2 pixels down.
        Vector3 worldPoint = Camera.main.ScreenToWorldPoint(screenPoint + endPos);
        outlineText.transform.position = worldPoint;
        // The depth is set from ShadowZOffset alone rather than the text's z plus an offset, and
        // it replaces the depth ScreenToWorldPoint produced.
        outlineText.transform.SetZ(ShadowZOffset, true);
        // Sorting order and layer are copied on every refresh, so the shadow follows later sorting
        // changes to the text.
        meshShadowRenderer.sortingOrder = meshRenderer.sortingOrder;
        meshShadowRenderer.sortingLayerName = meshRenderer.sortingLayerName;
    }
}
