/*
 * Resizes the sibling NineSliceRenderer after each frame's updates so it spans the main camera's
 * view in width, height or both, dividing by the object's world scale. The mesh is rebuilt only
 * when the computed size differs from the last one applied. lastSize starts at zero, so the first
 * frame always applies.
 */
using UnityEngine;

[RequireComponent(typeof(NineSliceRenderer))]
public class FullScreenNineSlice : MonoBehaviour {
  //=============== PUBLIC PROPERTIES ==============//

  public bool FullWidth = true;
  public bool FullHeight = true;

  //=============== INTERNAL FUNCTIONS ==============//

  private void LateUpdate() {
    Vector2 newSize = GetFullSize();

    if (newSize != lastSize) {
      GetComponent<NineSliceRenderer>().Size = newSize;
      GetComponent<NineSliceRenderer>().ApplySize();
      lastSize = newSize;
    }
  }
  
  //=============== PRIVATE PROPERTIES ==============//

  private Vector2 lastSize = Vector2.zero;
  
  //=============== PRIVATE FUNCTIONS ==============//

  private Vector2 GetFullSize() {
    Vector3 topRight = Camera.main.ScreenToWorldPoint(new Vector3(Screen.width, Screen.height, Camera.main.nearClipPlane));
    Vector2 size = GetComponent<NineSliceRenderer>().Size;

    if (FullWidth) {
      // Doubling the top-right corner gives the view width when the camera is centred at x 0; e.g.
      // topRight.x 5 with lossyScale.x 2 gives size.x 5.
      size.x = (topRight.x * 2f) / transform.lossyScale.x;
    }

    if (FullHeight) {
      size.y = (topRight.y * 2f) / transform.lossyScale.y;
    }

    return size;
  }
}
