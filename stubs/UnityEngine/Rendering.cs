// A plain stand-in for the Unity engine: textures, meshes, materials, cameras, lights and the
// screen. Nothing is drawn; the host's gui command shows what a frame would show.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Keeps textures, materials, meshes, lights and screen settings as plain fields for tests to
    /// read.
    /// </summary>
    public enum TextureFormat { RGBA32 = 4, DXT1 = 10, DXT5 = 12 }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        byte[] raw;
        Color32[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        /// <summary>
        /// The mipmap flag is ignored in this stub, while Unity gives the texture a mip chain when
        /// it is true.
        /// </summary>
        public Texture2D(int width, int height, TextureFormat format, bool mipmap)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            pixels = new Color32[width * height];
        }

        public void LoadRawTextureData(byte[] data) { raw = data; }
        public void SetPixels32(Color32[] colors) { pixels = colors; }
        public Color32[] GetPixels32() { return pixels; }
        /// <summary>
        /// Empty in this stub, whereas Unity uploads the texture's pixel data to the GPU here.
        /// </summary>
        public void Apply() { }
    }

    public class Shader : Object
    {
        /// <summary>
        /// Any name gives a new shader in this stub, unlike Unity, which returns null for a shader
        /// it cannot find.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        public Shader shader;
        public Color color = Color.white;
        public Texture mainTexture;
        public Material(Shader shader) { this.shader = shader; name = shader.name; }
        public Material(Material source) { shader = source.shader; color = source.color; mainTexture = source.mainTexture; name = source.name; }
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        bool instanced;

        /// <summary>As in Unity, the first use gives this renderer its own copy of the material.</summary>
        public Material material
        {
            get
            {
                if (!instanced) sharedMaterial = sharedMaterial == null ? new Material(Shader.Find("Diffuse")) : new Material(sharedMaterial);
                instanced = true;
                return sharedMaterial;
            }
            set { sharedMaterial = value; instanced = true; }
        }

        internal override Component CloneComponent()
        {
            var r = (Renderer)base.CloneComponent();
            r.instanced = false;
            return r;
        }
    }

    public class MeshRenderer : Renderer { }

    public class Mesh : Object
    {
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public int[] triangles = new int[0];

        public Bounds bounds
        {
            get
            {
                if (vertices.Length == 0) return new Bounds();
                Vector3 min = vertices.Aggregate(Vector3.Min), max = vertices.Aggregate(Vector3.Max);
                return new Bounds((min + max) / 2, max - min);
            }
        }

        public void RecalculateBounds() { }
        public void RecalculateNormals() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                return Host.objects.Where(o => o.activeInHierarchy && o.tag == "MainCamera")
                    .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null && c.enabled);
            }
        }
    }

    public enum LightType { Spot, Directional, Point }
    public enum LightShadows { None, Hard, Soft }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public LightShadows shadows;
        public float shadowStrength = 1, shadowBias = 0.05f, intensity = 1;
    }

    public class GUIText : Behaviour
    {
        public string text = string.Empty;
    }

    public static class QualitySettings
    {
        internal static int level = 3;
        public static void SetQualityLevel(int index) { level = index; }
    }

    public static class Screen
    {
        public static int width = 1024, height = 768;
        public static bool showCursor = true, fullScreen;

        public static void SetResolution(int w, int h, bool full)
        {
            width = w;
            height = h;
            fullScreen = full;
        }
    }
}
