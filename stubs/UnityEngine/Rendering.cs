// Stand-in for the Unity engine's rendering types. Meshes, materials and textures hold what is set
// on them; nothing is drawn, and the stand-in reports no graphics device. Not Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.Rendering
{
    public enum GraphicsDeviceType { Null, Vulkan }
}

namespace UnityEngine
{
    public static class SystemInfo
    {
        public static Rendering.GraphicsDeviceType graphicsDeviceType => Rendering.GraphicsDeviceType.Null;
    }

    public class Mesh : Object
    {
        private Vector3[] m_vertices = new Vector3[0];
        private Vector2[] m_uv = new Vector2[0];
        private int[] m_triangles = new int[0];
        public Vector3[] vertices { get => (Vector3[])m_vertices.Clone(); set => m_vertices = (Vector3[])value.Clone(); }
        public Vector2[] uv { get => (Vector2[])m_uv.Clone(); set => m_uv = (Vector2[])value.Clone(); }
        public int[] triangles { get => (int[])m_triangles.Clone(); set => m_triangles = (int[])value.Clone(); }
        /// <summary>
        /// Only RecalculateBounds updates this, while Unity also recalculates the bounds when
        /// triangles are assigned.
        /// </summary>
        public Bounds bounds { get; private set; }
        public void SetVertices(List<Vector3> list) => m_vertices = list.ToArray();
        /// <summary>
        /// Normals are dropped here, while Unity stores them on the mesh.
        /// </summary>
        public void SetNormals(List<Vector3> list) { }
        /// <summary>
        /// The channel is ignored and the list always becomes uv, while Unity fills the channel it
        /// is given.
        /// </summary>
        public void SetUVs(int channel, List<Vector2> list) => m_uv = list.ToArray();
        public void SetTriangles(List<int> list, int submesh) => m_triangles = list.ToArray();
        public void RecalculateNormals() { }

        public void RecalculateBounds()
        {
            if (m_vertices.Length == 0) { bounds = new Bounds(Vector3.zero, Vector3.zero); return; }
            Vector3 min = m_vertices.Aggregate(Vector3.Min), max = m_vertices.Aggregate(Vector3.Max);
            bounds = new Bounds((min + max) * 0.5f, max - min);
        }

        internal Mesh Copy() => (Mesh)MemberwiseClone();
    }

    public class Shader : Object
    {
        /// <summary>
        /// Gives a shader for any name, while Unity gives null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) => new Shader { name = name };
    }

    public class Material : Object
    {
        private readonly Dictionary<string, object> m_properties = new Dictionary<string, object>();
        public Material(Shader shader) { this.shader = shader; }
        public Shader shader { get; }
        public Color color { get; set; } = Color.white;
        public bool enableInstancing { get; set; }
        public Texture mainTexture { get; set; }
        public Vector2 mainTextureScale { get; set; } = Vector2.one;
        public Vector2 mainTextureOffset { get; set; }
        /// <summary>
        /// Always true here, while Unity answers from the material's shader.
        /// </summary>
        public bool HasProperty(string property) => true;
        public void SetTexture(string property, Texture texture) => m_properties[property] = texture;
        public void SetColor(string property, Color value) => m_properties[property] = value;
        public void SetFloat(string property, float value) => m_properties[property] = value;
        public void DisableKeyword(string keyword) => m_properties.Remove(keyword);
    }

    public enum TextureFormat { RGBA32 }
    public enum TextureWrapMode { Repeat, Clamp }
    public enum FilterMode { Point, Bilinear, Trilinear }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; }
        public int anisoLevel { get; set; }
    }

    public class Texture2D : Texture
    {
        private Color[] m_pixels;
        public Texture2D(int width, int height, TextureFormat format = TextureFormat.RGBA32, bool mipChain = true) => Reinitialize(width, height);

        public bool Reinitialize(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
            return true;
        }

        public Color[] GetPixels() => (Color[])m_pixels.Clone();
        public void SetPixels(Color[] colors) => m_pixels = (Color[])colors.Clone();
        public void SetPixel(int x, int y, Color color) => m_pixels[y * width + x] = color;
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }
        /// <summary>
        /// Leaves the pixels unchanged, while Unity copies them from the active render target.
        /// </summary>
        public void ReadPixels(Rect source, int destX, int destY) { }
    }

    public class RenderTexture : Texture
    {
        public static RenderTexture active { get; set; }
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format) { this.width = width; this.height = height; }
        public int antiAliasing { get; set; } = 1;
    }

    public enum RenderTextureFormat { ARGB32 }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit) =>
            new Sprite { texture = texture, name = texture.name };
    }

    public class Font : Object { }
    public enum FontStyle { Normal, Bold }
    public enum TextAnchor { MiddleCenter }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh;
    }

    public class Renderer : Component
    {
        private bool m_enabled = true;
        public bool enabled { get => m_enabled; set => m_enabled = value; }
        public Material sharedMaterial;
        /// <summary>
        /// A unit box at the object's position, not the world bounds of the drawn mesh as in Unity.
        /// </summary>
        public Bounds bounds => new Bounds(transform.position, Vector3.one);
    }

    public class MeshRenderer : Renderer { }

    public enum CameraClearFlags { Skybox, SolidColor }

    public class Camera : Behaviour
    {
        public int cullingMask;
        public CameraClearFlags clearFlags;
        public Color backgroundColor;
        public bool orthographic;
        public float orthographicSize;
        public RenderTexture targetTexture;
        public void Render() { }
    }

    public enum LightType { Spot, Directional, Point }

    public class Light : Behaviour
    {
        public LightType type = LightType.Point;
        public float intensity = 1f;
        public float range = 10f;
        public float spotAngle = 30f;
        public int cullingMask = -1;
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; } = true;
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) => isPlaying = false;
    }

    public enum ParticleSystemForceFieldShape { Sphere, Box }

    public class ParticleSystemForceField : Behaviour
    {
        public ParticleSystemForceFieldShape shape;
        public float startRange, endRange, gravityFocus;
    }
}
