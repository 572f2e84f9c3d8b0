/*
 * Applies color to the object's materials, and its children when recursive, in LateUpdate when it
 * changes; initialized forces the first frame to apply.
 */
using UnityEngine;

public class MaterialColor : MonoBehaviour
{
    public Color color = Color.white;
    
    public bool recursive = false;
    
    protected bool initialized = false;
    protected Color lastColor;
    
    protected virtual void LateUpdate()
    {
        if(!initialized || lastColor != color)
        {
            initialized = true;
            lastColor = color;
            ColorUtil.SetColor(gameObject, color, recursive);
        }
    }
}
