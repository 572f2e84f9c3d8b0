/*
 * Tints the GameObject with ColorUtil.Lerp of startColor and endColor, passing color as the third
 * argument. It reapplies in LateUpdate only after color or an endpoint has changed, and outside
 * play mode only when allowPreview is set.
 */
using UnityEngine;

[ExecuteInEditMode]
public class ColorInterpolator : MonoBehaviour
{
    public bool allowPreview;
    public bool overrideColor;
    public Color color;

    private Color __startColor;
    public Color startColor
    {
        get { return __startColor; }
        set
        {
            this.__startColor = value;
            // Setting either endpoint flags a reapply on the next LateUpdate, even if color itself
            // has not changed.
            this.ColorsChanged();
        }
    }

    private Color __endColor;
    public Color endColor
    {
        get { return __endColor; }
        set
        {
            this.__endColor = value;
            this.ColorsChanged();
        }
    }

    private Color _lastColor;
    private bool _changed;

    void Awake()
    {
        _changed = false;
        _lastColor = color;
    }

    void LateUpdate()
    {
        if (Application.isPlaying || allowPreview)
        {
            if (_changed || _lastColor != color)
            {
                ColorUtil.SetColor(gameObject, ColorUtil.Lerp(startColor, endColor, color), false);
                _changed = false;
                _lastColor = color;
            }
        }
    }

    void ColorsChanged()
    {
        _changed = true;
        _lastColor = color;
    }
}
