// Stand-in for the Unity engine: rendering as plain state (renderers, sprites, meshes, materials,
// shaders, textures, cameras). Nothing is drawn; what is set is kept and read back.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] Material _material;
        bool _instanced;

        public bool enabled { get; set; } = true;
        public int sortingOrder { get; set; }
        public Material sharedMaterial { get { return _material; } set { _material = value; _instanced = false; } }
        /// <summary>Like Unity: the first read makes this renderer its own copy of the shared material.</summary>
        public Material material
        {
            get
            {
                if (!_instanced && _material != null) { _material = new Material(_material); _instanced = true; }
                return _material;
            }
            set { _material = value; _instanced = true; }
        }
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
    }

    public class MeshRenderer : Renderer { }
    public class TrailRenderer : Renderer { }
    public class SpriteMask : Renderer { }

    public class MeshFilter : Component
    {
        [SerializeField] Mesh _sharedMesh;
        public Mesh sharedMesh { get { return _sharedMesh; } set { _sharedMesh = value; } }
    }

    /// <summary>Arrays are copied in and out, as Unity does.</summary>
    public class Mesh : Object
    {
        Vector3[] _vertices = new Vector3[0];
        int[] _triangles = new int[0];
        Vector2[] _uv = new Vector2[0];
        Color[] _colors = new Color[0];

        public Vector3[] vertices { get { return (Vector3[])_vertices.Clone(); } set { _vertices = (Vector3[])value.Clone(); } }
        public int[] triangles { get { return (int[])_triangles.Clone(); } set { _triangles = (int[])value.Clone(); } }
        public Vector2[] uv { get { return (Vector2[])_uv.Clone(); } set { _uv = (Vector2[])value.Clone(); } }
        public Color[] colors { get { return (Color[])_colors.Clone(); } set { _colors = (Color[])value.Clone(); } }
    }

    public class Shader : Object
    {
        static readonly Dictionary<string, Shader> _shaders = new Dictionary<string, Shader>();

        /// <summary>Every shader name is known: the same Shader object is returned for a name.</summary>
        public static Shader Find(string name)
        {
            if (!_shaders.TryGetValue(name, out Shader s) || s == null) _shaders[name] = s = new Shader { name = name };
            return s;
        }
    }

    /// <summary>Holds the properties set on it; HasProperty answers whether a value is held under that name.</summary>
    public class Material : Object
    {
        Dictionary<string, Color> _colors;
        Dictionary<string, float> _floats;
        Dictionary<string, Texture> _textures;

        public Material(Shader shader) { this.shader = shader; }
        public Material(Material source)
        {
            name = source.name;
            shader = source.shader;
            if (source._colors != null) _colors = new Dictionary<string, Color>(source._colors);
            if (source._floats != null) _floats = new Dictionary<string, float>(source._floats);
            if (source._textures != null) _textures = new Dictionary<string, Texture>(source._textures);
        }
        Material() { }

        public Shader shader { get; set; }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }

        public void SetColor(string property, Color value) { (_colors ??= new Dictionary<string, Color>())[property] = value; }
        public void SetFloat(string property, float value) { (_floats ??= new Dictionary<string, float>())[property] = value; }
        public void SetTexture(string property, Texture value) { (_textures ??= new Dictionary<string, Texture>())[property] = value; }
        Texture GetTexture(string property) { return _textures != null && _textures.TryGetValue(property, out Texture t) ? t : null; }
        public bool HasProperty(string property)
        {
            return (_colors != null && _colors.ContainsKey(property)) || (_floats != null && _floats.ContainsKey(property))
                || (_textures != null && _textures.ContainsKey(property));
        }
    }

    public enum TextureFormat { Alpha8 = 1, ARGB32 = 5 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height, TextureFormat format, bool mipmap) { this.width = width; this.height = height; }

        /// <summary>Reads the size of PNG or JPEG data (pixels are not kept). Data that is neither
        /// leaves Unity's 8x8 "missing image" size and returns false.</summary>
        public bool LoadImage(byte[] data)
        {
            int w = 0, h = 0;
            if (data != null && data.Length > 24 && data[0] == 0x89 && data[1] == (byte)'P' && data[2] == (byte)'N' && data[3] == (byte)'G')
            {
                w = BigEndian(data, 16, 4);
                h = BigEndian(data, 20, 4);
            }
            else if (data != null && data.Length > 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                // JPEG: walk the segments to a start-of-frame marker (C0..CF but not C4, C8, CC)
                for (int i = 2; i + 9 < data.Length && data[i] == 0xFF; i += 2 + BigEndian(data, i + 2, 2))
                {
                    byte m = data[i + 1];
                    if (m >= 0xC0 && m <= 0xCF && m != 0xC4 && m != 0xC8 && m != 0xCC)
                    {
                        h = BigEndian(data, i + 5, 2);
                        w = BigEndian(data, i + 7, 2);
                        break;
                    }
                }
            }
            bool ok = w > 0 && h > 0;
            width = ok ? w : 8;
            height = ok ? h : 8;
            return ok;
        }

        static int BigEndian(byte[] d, int at, int count)
        {
            int v = 0;
            for (int i = 0; i < count; i++) v = (v << 8) | d[at + i];
            return v;
        }
    }

    public class Sprite : Object
    {
        public Rect rect { get; internal set; }
    }

    public class Camera : Behaviour
    {
        public float depth { get; set; }
    }
}
