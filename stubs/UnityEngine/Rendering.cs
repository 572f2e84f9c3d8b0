// Stand-in for Unity's rendering, text, audio, particles and 2D colliders: inert holders that keep the values set on them.
using System;

namespace UnityEngine.Rendering
{
    /// <summary>
    /// Sprite's texture, textureRect and bounds can be set here; in Unity they are read-only and
    /// come from the sprite asset.
    /// </summary>
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}

namespace UnityEngine
{
    public enum FontStyle
    {
        Normal = 0,
        Bold = 1,
        Italic = 2,
        BoldAndItalic = 3
    }

    public enum TextAnchor
    {
        UpperLeft = 0,
        UpperCenter = 1,
        UpperRight = 2,
        MiddleLeft = 3,
        MiddleCenter = 4,
        MiddleRight = 5,
        LowerLeft = 6,
        LowerCenter = 7,
        LowerRight = 8
    }

    public enum TextAlignment
    {
        Left = 0,
        Center = 1,
        Right = 2
    }

    public class Texture : Object
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; set; }
        public Rect textureRect { get; set; }
        public Bounds bounds { get; set; }
    }

    public class Material : Object
    {
        [SerializeField]
        private Color m_Color = Color.white;
        [SerializeField]
        private Color m_TintColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);

        public Material()
        {
        }

        public Material(Material source)
        {
            if (source != null)
            {
                name = source.name;
                m_Color = source.m_Color;
                m_TintColor = source.m_TintColor;
                mainTexture = source.mainTexture;
                mainTextureOffset = source.mainTextureOffset;
                mainTextureScale = source.mainTextureScale;
            }
        }

        public Color color { get { return m_Color; } set { m_Color = value; } }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureOffset { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;

        /// <summary>
        /// Any property name other than "_TintColor" reads the one main color, whereas Unity keeps
        /// a separate value for each shader property.
        /// </summary>
        public Color GetColor(string propertyName) { return propertyName == "_TintColor" ? m_TintColor : m_Color; }

        public void SetColor(string propertyName, Color value)
        {
            // Likewise, setting any other name overwrites the main color.
            if (propertyName == "_TintColor")
            {
                m_TintColor = value;
            }
            else
            {
                m_Color = value;
            }
        }
    }

    public class Mesh : Object
    {
        public Vector3[] vertices { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public int[] triangles { get; set; } = new int[0];

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            triangles = new int[0];
        }
    }

    public class Renderer : Component
    {
        [SerializeField]
        private bool m_Enabled = true;
        [SerializeField]
        private Material m_Material;
        [SerializeField]
        private string m_SortingLayerName = "Default";
        [SerializeField]
        private int m_SortingOrder;

        public bool enabled { get { return m_Enabled; } set { m_Enabled = value; } }
        public Material sharedMaterial { get { return m_Material; } set { m_Material = value; } }

        public Material material
        {
            get { return m_Material ?? (m_Material = new Material()); }
            set { m_Material = value; }
        }

        public string sortingLayerName { get { return m_SortingLayerName; } set { m_SortingLayerName = value; } }
        public int sortingOrder { get { return m_SortingOrder; } set { m_SortingOrder = value; } }
        public Rendering.ShadowCastingMode shadowCastingMode { get; set; }
        public bool receiveShadows { get; set; }
        /// <summary>
        /// A zero-size box at the transform's position, unlike Unity, whose bounds enclose the
        /// rendered geometry in world space.
        /// </summary>
        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }
    }

    public class SpriteRenderer : Renderer
    {
        public Color color = Color.white;
        public Sprite sprite;
    }

    public class MeshRenderer : Renderer
    {
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;

        public Mesh mesh
        {
            get { return sharedMesh ?? (sharedMesh = new Mesh()); }
            set { sharedMesh = value; }
        }
    }

    public class Font : Object
    {
    }

    /// <summary>Keeps its text and style values.</summary>
    public class TextMesh : Component
    {
        public string text = "";
        public Color color = Color.white;
        public Font font;
        public int fontSize;
        public FontStyle fontStyle;
        public float characterSize = 1f;
        public float lineSpacing = 1f;
        public TextAnchor anchor;
        public TextAlignment alignment;
        public float tabSize = 4f;
        public bool richText = true;
        public float offsetZ;
    }

    public class GUIText : Behaviour
    {
        public string text = "";
    }

    public static class Gizmos
    {
        public static Color color { get; set; } = Color.white;
        public static Matrix4x4 matrix { get; set; } = Matrix4x4.identity;

        /// <summary>
        /// Draws nothing in this stub; Unity draws a wireframe box in the Scene view.
        /// </summary>
        public static void DrawWireCube(Vector3 center, Vector3 size)
        {
        }
    }

    public class AudioClip : Object
    {
        public float length { get; set; }
    }

    /// <summary>Never audibly plays: isPlaying is false.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool loop;
        public float volume = 1f;
        public bool playOnAwake = true;

        public bool isPlaying { get { return false; } }

        public void Play()
        {
        }

        public void Stop()
        {
        }
    }

    public class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
    }

    /// <summary>Never alive: IsAlive() is false.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public Color startColor = Color.white;

        public bool IsAlive() { return false; }

        public void Play()
        {
        }

        public void Stop()
        {
        }

        public void Clear()
        {
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class BoxCollider2D : Collider2D
    {
        public Vector2 size = Vector2.one;
        public Vector2 offset;
    }

    public class Collision
    {
    }

    public class Collision2D
    {
    }
}
