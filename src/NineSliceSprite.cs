/*
 * Holds a sprite and the two UV points that split it into nine regions, and reports whether any of
 * the three changed since ClearChanges last recorded them.
 */
using UnityEngine;

public class NineSliceSprite : MonoBehaviour {
  //=============== PUBLIC PROPERTIES ==============//

  public Sprite Sprite;
  public Vector2 BottomLeftUV;
  public Vector2 TopRightUV;
  
  public bool HasChanged { get {
    return Sprite != lastSprite
      || BottomLeftUV != lastBottomLeftUV
      || TopRightUV != lastTopRightUV;
  }}

  public void ClearChanges() {
    lastSprite = Sprite;
    lastBottomLeftUV = BottomLeftUV;
    lastTopRightUV = TopRightUV;
  }

  //=============== PRIVATE PROPERTIES ==============//

  private Sprite lastSprite;
  private Vector2 lastBottomLeftUV;
  private Vector2 lastTopRightUV;
}
