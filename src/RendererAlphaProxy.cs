/*
 * Copies Alpha onto every listed sprite renderer each frame while keeping its RGB, so animating
 * Alpha fades them together.
 */
using System.Collections.Generic;
using UnityEngine;

public class RendererAlphaProxy : MonoBehaviour
{
  public List<SpriteRenderer> ProxiedRenderers;
  public float Alpha = 1f;

  private void Update()
  {
    if (ProxiedRenderers != null)
    {
      foreach (var r in ProxiedRenderers)
      {
        var c = r.color;
        c.a = Alpha;
        r.color = c;
      }
    }
  }
}
