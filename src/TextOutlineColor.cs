/*
 * Copies the inherited colour onto a sibling TextOutline, finding it once and writing again only
 * after the colour changes.
 */
using UnityEngine;

public class TextOutlineColor : MaterialColor {
  TextOutline outline;
  
  protected override void LateUpdate() {
    if (!initialized || lastColor != color) {
      if (!initialized) {
        initialized = true;
        outline = GetComponent<TextOutline>();
      }

      if (outline != null) {
        // With no outline, lastColor stays unchanged, so the check repeats each frame without
        // writing.
        lastColor = color;
        outline.outlineColor = color;
      }
    }
  }
}
