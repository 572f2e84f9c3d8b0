using UnityEngine;

public class TextBounds : MonoBehaviour
{
    public TextMesh Text;
    public TextMesh[] OtherTexts;
    public float Height;
    public float Width;
    public int MinFontSize = 10;
    public int MaxFontSize = 200;
    public Vector3 PreviewOffset;
    public TextAlignment PreviewAlignment = TextAlignment.Center;
    public Color PreviewColor = Color.white;

    private string lastText;
    private float lastHeight = -1.0f;
    private float lastWidth = -1.0f;

    private void OnEnable()
    {
        UpdateTextSize();
    }

    private void Update()
    {
        if (this.lastText != this.Text.text || this.lastHeight != this.Height || this.lastWidth != this.Width)
        {
            UpdateTextSize();
        }
    }

    /// <summary>
    /// Run the search first so the other texts copy its final size; caching the inputs stops Update
    /// from searching again until the text, Height or Width changes.
    /// </summary>
    private void UpdateTextSize()
    {
        SearchFontSize(MinFontSize, MaxFontSize);
        this.lastText = this.Text.text;
        this.lastHeight = this.Height;
        this.lastWidth = this.Width;

        foreach (TextMesh fm in this.OtherTexts)
        {
            fm.fontSize = this.Text.fontSize;
        }
    }

    /// <summary>
    /// Binary search on font size. The bounds are measured in world space, so Width and Height are
    /// world units. With 10 and 200 the first size tried is 105. It stops once the gap is 1 or
    /// less and keeps the lower end, the largest size tried that fits (or the minimum).
    /// </summary>
    private void SearchFontSize(int minSize, int maxSize)
    {
        if (maxSize - minSize <= 1)
        {
            this.Text.fontSize = minSize;
            return;
        }

        this.Text.fontSize = (maxSize + minSize) / 2;
        Vector3 size = this.Text.GetComponent<Renderer>().bounds.size;

        // Too big for the bounds, search towards smaller size
        if (size.x > this.Width || size.y > this.Height)
        {
            SearchFontSize(minSize, this.Text.fontSize);
        }
        else
        {
            SearchFontSize(this.Text.fontSize, maxSize);
        }
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.white;

        Vector3 position = Vector3.zero;

        // For left alignment the text runs right of the anchor, so the box centre moves by half
        // the width.
        if (this.PreviewAlignment == TextAlignment.Left)
        {
            position.x += this.Width / 2.0f;
        }
        else if (this.PreviewAlignment == TextAlignment.Right)
        {
            position.x -= this.Width / 2.0f;
        }

        position += this.PreviewOffset;

        Color color = Gizmos.color;
        Gizmos.color = this.PreviewColor;

        Matrix4x4 matrix = Gizmos.matrix;
        Gizmos.matrix = this.transform.localToWorldMatrix;

        // The matrix already applies the scale, so divide it back out to keep the box at world
        // Width and Height. Max avoids dividing by zero.
        Vector3 size = new Vector3(this.Width / Mathf.Max(this.transform.lossyScale.x, 0.0001f),
                                   this.Height / Mathf.Max(this.transform.lossyScale.y, 0.0001f),
                                   0.0f);

        Gizmos.DrawWireCube(position, size);

        // Restore both so later gizmos are not drawn with this transform or colour.
        Gizmos.matrix = matrix;
        Gizmos.color = color;
    }
}
