/*
 * Applies Alpha to the object's materials, and its children when Recursive, in LateUpdate only
 * when it changed; lastAlpha -1 makes the first frame apply.
 */
using UnityEngine;

public class MaterialAlpha : MonoBehaviour
{
    public float Alpha = 1f;
    public bool Recursive = false;
    float lastAlpha = -1;
    
    void LateUpdate()
    {
        if(Alpha != lastAlpha)
        {
            lastAlpha = Alpha;
            AlphaUtil.SetAlpha(gameObject, Alpha, Recursive);
        }
    }
}
