/*
 * Builds a 16-vertex mesh of nine quads that stretches a sprite's centre while keeping its borders
 * at fixed world size, split where the NineSliceSprite's UV points fall. Awake builds everything
 * and records the current state. LateUpdate compares against that record: when only Size changed
 * it moves the vertices, otherwise it reapplies texture, UVs and triangles. In play mode
 * ApplySprite maps the mesh's 0 to 1 UVs onto the sprite's rectangle through the material's scale
 * and offset, then UpdateMesh clears the mesh, lets ApplySize place the vertices, and writes UVs
 * and triangles.
 */
using System.Linq;
using UnityEngine;

[RequireComponent(typeof(MeshFilter), typeof(MeshRenderer))]
public class NineSliceRenderer : MonoBehaviour {
  //=============== PUBLIC PROPERTIES ==============//

  public NineSliceSprite NineSliceSprite;
  public Vector2 Size;
  
  /// <summary>
  /// Expects NineSliceSprite to be assigned, since its own HasChanged is read whenever the
  /// reference is unchanged.
  /// </summary>
  public bool HasChanged { get {
    return NineSliceSprite != lastNineSliceSprite
      || NineSliceSprite.HasChanged
      || Size != lastSize;
  }}

  //=============== PUBLIC FUNCTIONS ==============//

  public void ClearChanges() {
    lastNineSliceSprite = NineSliceSprite;
    NineSliceSprite.ClearChanges();
    lastSize = Size;
  }

  // Apply NineSliceSprite.Sprite and Size to GetComponent<Renderer>().material
  public void ApplySprite() {
    if (!Application.isPlaying) {
      UpdateMesh();
    } else if (GetComponent<Renderer>().sharedMaterial != null) {
      // Reading Renderer.material gives this renderer its own material copy, and the attached
      // component destroys that copy with the object.
      AutoDestroyMaterial.Attach(gameObject);
      GetComponent<Renderer>().material.mainTexture = NineSliceSprite.Sprite.texture;

      float textureWidth = NineSliceSprite.Sprite.texture.width;
      float textureHeight = NineSliceSprite.Sprite.texture.height;
      
      // E.g. a 64 by 32 sprite rect at (128, 0) in a 256 by 256 texture gives scale (0.25, 0.125)
      // and offset (0.5, 0).
      GetComponent<Renderer>().material.mainTextureScale = new Vector2(
        NineSliceSprite.Sprite.textureRect.width / textureWidth,
        NineSliceSprite.Sprite.textureRect.height / textureHeight
      );
      GetComponent<Renderer>().material.mainTextureOffset = new Vector2(
        NineSliceSprite.Sprite.textureRect.x / textureWidth,
        NineSliceSprite.Sprite.textureRect.y / textureHeight
      );

      UpdateMesh();
    }
  }

  // Apply Size to mesh
  public void ApplySize() {
    Vector3 spriteSize = NineSliceSprite.Sprite.bounds.size;

    // Borders are fractions of the sprite's world size; e.g. a 2-unit-wide sprite with split
    // points at 0.25 and 0.75 gives 0.5-unit left and right borders.
    float borderLeft = spriteSize.x * NineSliceSprite.BottomLeftUV.x;
    float borderRight = spriteSize.x * (1.0f - NineSliceSprite.TopRightUV.x);
    float borderBottom = spriteSize.y * NineSliceSprite.BottomLeftUV.y;
    float borderTop = spriteSize.y * (1.0f - NineSliceSprite.TopRightUV.y);

    // The clamp stops the centre column or row from going negative; e.g. Size.x 0.6 with borders
    // 0.5 and 0.5 gives width 1.
    float width = Mathf.Max(borderLeft + borderRight, Size.x);
    float height = Mathf.Max(borderBottom + borderTop, Size.y);

    float x = width / 2.0f;
    float y = height / 2.0f;

    // Vertices form a 4 by 4 grid from top-left, row by row, so index is row times 4 plus column,
    // matching the UV and triangle arrays.
    GetComponent<MeshFilter>().sharedMesh.vertices = new Vector3[] {
      new Vector3(-x, +y, 0.0f), // A
      new Vector3(-x + borderLeft, +y, 0.0f), // B
      new Vector3(+x - borderRight, +y, 0.0f), // C
      new Vector3(+x, +y, 0.0f), // C#
      new Vector3(-x, +y - borderTop, 0.0f), // D
      new Vector3(-x + borderLeft, +y - borderTop, 0.0f), // E
      new Vector3(+x - borderRight, +y - borderTop, 0.0f), // F
      new Vector3(+x, +y - borderTop, 0.0f), // F#
      new Vector3(-x, -y + borderBottom, 0.0f), // G
      new Vector3(-x + borderLeft, -y + borderBottom, 0.0f), // H
      new Vector3(+x - borderRight, -y + borderBottom, 0.0f), // K
      new Vector3(+x, -y + borderBottom, 0.0f), // L
      new Vector3(-x, -y, 0.0f), // I
      new Vector3(-x + borderLeft, -y, 0.0f), // N
      new Vector3(+x - borderRight, -y, 0.0f), // M
      new Vector3(+x, -y, 0.0f) // M#
    };

    lastSize = Size;
  }

  //=============== INTERNAL FUNCTIONS ==============//

  void UpdateMesh() {
    MeshFilter meshFilter = GetComponent<MeshFilter>();

    // Clearing drops old triangles and UVs so the new vertex array can be assigned whatever the
    // previous vertex count.
    if (meshFilter.sharedMesh == null) {
      meshFilter.sharedMesh = new Mesh();
    }

    meshFilter.sharedMesh.Clear();

    ApplySize();

    // Outer columns and rows sit at 0 and 1, inner ones at the split points, so the corner cells
    // keep fixed texture areas while the middle cells stretch.
    meshFilter.sharedMesh.uv = new Vector2[] {
      new Vector2(0.0f, 1.0f), // A
      new Vector2(NineSliceSprite.BottomLeftUV.x, 1.0f), // B
      new Vector2(NineSliceSprite.TopRightUV.x, 1.0f), // C
      new Vector2(1.0f, 1.0f), // C#
      new Vector2(0.0f, NineSliceSprite.TopRightUV.y), // D
      new Vector2(NineSliceSprite.BottomLeftUV.x, NineSliceSprite.TopRightUV.y), // E
      new Vector2(NineSliceSprite.TopRightUV.x, NineSliceSprite.TopRightUV.y), // F
      new Vector2(1.0f, NineSliceSprite.TopRightUV.y), // F#
      new Vector2(0.0f, NineSliceSprite.BottomLeftUV.y), // G
      new Vector2(NineSliceSprite.BottomLeftUV.x, NineSliceSprite.BottomLeftUV.y), // H
      new Vector2(NineSliceSprite.TopRightUV.x, NineSliceSprite.BottomLeftUV.y), // K
      new Vector2(1.0f, NineSliceSprite.BottomLeftUV.y), // L
      new Vector2(0.0f, 0.0f), // I
      new Vector2(NineSliceSprite.BottomLeftUV.x, 0.0f), // N
      new Vector2(NineSliceSprite.TopRightUV.x, 0.0f), // M
      new Vector2(1.0f, 0.0f) // M#
    };

    // Each grid cell becomes two triangles, (top-left, top-right, bottom-left) and (bottom-left,
    // top-right, bottom-right); e.g. the centre cell uses 5, 6, 9 and 9, 6, 10.
    meshFilter.sharedMesh.triangles = new int[] {
      0, 1, 4, 4, 1, 5, // A B D E
      1, 2, 5, 5, 2, 6, // B C E F
      2, 3, 6, 6, 3, 7, // C C# F F#

      4, 5, 8, 8, 5, 9, // D E G H
      5, 6, 9, 9, 6, 10, // E F H K
      6, 7, 10, 10, 7, 11, // F F# K L

      8, 9, 12, 12, 9, 13, // G H I N
      9, 10, 13, 13, 10, 14, // H K N M
      10, 11, 14, 14, 11, 15 // K L M M#
    };
  }

  void Awake() {
    ApplySprite();
    // Recording state here stops the first LateUpdate from rebuilding a mesh Awake just built.
    ClearChanges();
  }

  void LateUpdate() {
    if (HasChanged) {
      // Same sprite reference with unchanged settings means only Size moved, so vertex positions
      // alone are enough.
      if (NineSliceSprite == lastNineSliceSprite && NineSliceSprite.HasChanged == false) {
        ApplySize();
      } else {
        ApplySprite();
      }
      ClearChanges();
    }
  }

  /// <summary>
  /// Compared by reference, so assigning a different NineSliceSprite component triggers a full
  /// ApplySprite.
  /// </summary>
  private NineSliceSprite lastNineSliceSprite;
  private Vector2 lastSize;
}
