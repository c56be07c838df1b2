// Stand-in for the Unity engine: Material, Shader, Texture, Texture2D, RenderTexture (properties and pixels kept in memory).
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public partial class Shader : Object
    {
        static Dictionary<string, Shader> s_Shaders = new Dictionary<string, Shader>();

        // One shader object per name, as each name stands for one asset.
        public static Shader Find(string name)
        {
            Shader s;
            // Unity's Shader.Find returns null for a name it cannot find, but this stub creates
            // and caches a shader for any name, so Find never returns null.
            if (!s_Shaders.TryGetValue(name, out s) || s == null)
            {
                s = new Shader();
                s.name = name;
                s_Shaders[name] = s;
            }
            return s;
        }
    }

    // A property exists once it is set (by the host that builds the material, or by the game).
    public partial class Material : Object
    {
        public Shader shader;
        Dictionary<string, object> m_Props = new Dictionary<string, object>();
        Dictionary<string, Vector2> m_Offsets = new Dictionary<string, Vector2>();

        public Material(Shader shader)
        {
            this.shader = shader;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            m_Props = new Dictionary<string, object>(source.m_Props);
            m_Offsets = new Dictionary<string, Vector2>(source.m_Offsets);
        }

        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }
        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Vector2 mainTextureOffset { get { return GetTextureOffset("_MainTex"); } set { SetTextureOffset("_MainTex", value); } }

        public bool HasProperty(string propertyName)
        {
            return m_Props.ContainsKey(propertyName);
        }

        public void SetColor(string propertyName, Color value) { m_Props[propertyName] = value; }

        public Color GetColor(string propertyName)
        {
            object v;
            return m_Props.TryGetValue(propertyName, out v) && v is Color ? (Color)v : default(Color);
        }

        public void SetTexture(string propertyName, Texture value) { m_Props[propertyName] = value; }

        public Texture GetTexture(string propertyName)
        {
            object v;
            return m_Props.TryGetValue(propertyName, out v) ? v as Texture : null;
        }

        public void SetTextureOffset(string propertyName, Vector2 offset) { m_Offsets[propertyName] = offset; }

        public Vector2 GetTextureOffset(string propertyName)
        {
            Vector2 v;
            return m_Offsets.TryGetValue(propertyName, out v) ? v : Vector2.zero;
        }
    }

    public partial class Texture : Object
    {
        protected int m_Width, m_Height;
        public TextureWrapMode wrapMode;
        public int width { get { return m_Width; } }
        public int height { get { return m_Height; } }
    }

    public partial class Texture2D : Texture
    {
        Color[] m_Pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true)
        {
        }

        /// <summary>
        /// The format and mipmap arguments are ignored, and pixels are always kept as Color values,
        /// whereas Unity creates the texture in the given format and with mipmaps when asked.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            m_Width = width;
            m_Height = height;
            m_Pixels = new Color[width * height];
        }

        int Index(int x, int y)
        {
            if (wrapMode == TextureWrapMode.Clamp)
            {
                x = Mathf.Clamp(x, 0, m_Width - 1);
                y = Mathf.Clamp(y, 0, m_Height - 1);
            }
            else
            {
                x = ((x % m_Width) + m_Width) % m_Width;
                y = ((y % m_Height) + m_Height) % m_Height;
            }
            return y * m_Width + x;
        }

        public Color GetPixel(int x, int y) { return m_Pixels.Length == 0 ? Color.clear : m_Pixels[Index(x, y)]; }

        public void SetPixel(int x, int y, Color color)
        {
            if (x >= 0 && y >= 0 && x < m_Width && y < m_Height)
            {
                m_Pixels[y * m_Width + x] = color;
            }
        }

        // Pixels are read from memory, so there is nothing to upload.
        public void Apply(bool updateMipmaps = true)
        {
        }
    }

    public partial class RenderTexture : Texture
    {
        public bool useMipMap;
        [System.NonSerialized] bool m_Created;

        /// <summary>
        /// Depth and format are ignored in this stub, whereas Unity uses them to set up the depth
        /// buffer and colour format.
        /// </summary>
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format)
        {
            m_Width = width;
            m_Height = height;
        }

        // Whether the texture's memory is held; cameras may draw into it either way.
        public bool Create()
        {
            return m_Created = true;
        }

        public void Release()
        {
            m_Created = false;
        }
    }
}
