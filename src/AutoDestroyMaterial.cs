/*
 * Destroys the renderer's own material copy along with the component when it is destroyed; Attach
 * adds the component at most once, and only to objects with a Renderer.
 */
using UnityEngine;

public class AutoDestroyMaterial : MonoBehaviour
{
  //=============== PUBLIC FUNCTIONS ==============//

  public static GameObject Attach(GameObject go) {
    if (go != null && go.GetComponent<Renderer>() != null && go.GetComponent<AutoDestroyMaterial>() == null) {
      go.AddComponent<AutoDestroyMaterial>();
    }

    return go;
  }

  //=============== INTERNAL FUNCTIONS ==============//

  private void OnDestroy() {
    if (GetComponent<Renderer>() != null) {
      DestroyImmediate(GetComponent<Renderer>().material);
    }
  }
}
