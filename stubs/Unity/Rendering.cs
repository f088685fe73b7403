// Stand-in for the Unity engine (UnityEngine): rendering state holders (Material, Shader, textures, renderers, LineRenderer, Camera, meshes). Not the real engine; it lets the game's code run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        private static readonly Dictionary<string, Shader> known = new Dictionary<string, Shader>();

        public Shader() { }

        private Shader(string name) { this.name = name; }

        // No shader files exist: any name resolves to a (shared) shader object of that name.
        public static Shader Find(string name)
        {
            lock (known)
            {
                if (!known.TryGetValue(name, out Shader s) || s.isDestroyed)
                {
                    s = new Shader(name);
                    known[name] = s;
                }
                return s;
            }
        }

        public static int PropertyToID(string name) { return Material.PropertyId(name); }

        public bool isSupported { get { return true; } }
    }

    public class Material : Object
    {
        private static readonly Dictionary<string, int> ids = new Dictionary<string, int>();
        private static readonly List<string> names = new List<string>();

        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Vector4> vectors = new Dictionary<string, Vector4>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Vector2> textureScales = new Dictionary<string, Vector2>();
        private readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();
        private readonly HashSet<string> keywords = new HashSet<string>();

        public Material(Shader shader)
        {
            this.shader = shader;
            colors["_Color"] = Color.white;
        }

        public Material(Material source)
        {
            CopyPropertiesFromMaterial(source);
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            foreach (string k in source.keywords) keywords.Add(k);
        }

        public Shader shader { get; set; }
        public int renderQueue { get; set; } = -1;
        public bool enableInstancing { get; set; }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Texture mainTexture
        {
            get { return GetTexture("_MainTex"); }
            set { SetTexture("_MainTex", value); }
        }

        public Vector2 mainTextureScale
        {
            get { return GetTextureScale("_MainTex"); }
            set { SetTextureScale("_MainTex", value); }
        }

        public Vector2 mainTextureOffset
        {
            get { return GetTextureOffset("_MainTex"); }
            set { SetTextureOffset("_MainTex", value); }
        }

        public string[] shaderKeywords
        {
            get { return new List<string>(keywords).ToArray(); }
            set
            {
                keywords.Clear();
                foreach (string k in value) keywords.Add(k);
            }
        }

        internal static int PropertyId(string name)
        {
            lock (ids)
            {
                if (!ids.TryGetValue(name, out int id))
                {
                    id = names.Count;
                    names.Add(name);
                    ids[name] = id;
                }
                return id;
            }
        }

        private static string PropertyName(int id)
        {
            lock (ids)
            {
                return id >= 0 && id < names.Count ? names[id] : "";
            }
        }

        public bool HasProperty(string name)
        {
            return colors.ContainsKey(name) || floats.ContainsKey(name) || vectors.ContainsKey(name) || textures.ContainsKey(name);
        }

        public bool HasProperty(int nameID) { return HasProperty(PropertyName(nameID)); }

        public void SetColor(string name, Color value) { colors[name] = value; }
        public void SetColor(int nameID, Color value) { SetColor(PropertyName(nameID), value); }
        public Color GetColor(string name) { return colors.TryGetValue(name, out Color c) ? c : new Color(0f, 0f, 0f, 0f); }
        public Color GetColor(int nameID) { return GetColor(PropertyName(nameID)); }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public void SetFloat(int nameID, float value) { SetFloat(PropertyName(nameID), value); }
        public float GetFloat(string name) { return floats.TryGetValue(name, out float f) ? f : 0f; }
        public float GetFloat(int nameID) { return GetFloat(PropertyName(nameID)); }

        public void SetInt(string name, int value) { SetFloat(name, value); }
        public int GetInt(string name) { return (int)GetFloat(name); }

        public void SetVector(string name, Vector4 value) { vectors[name] = value; }
        public Vector4 GetVector(string name) { return vectors.TryGetValue(name, out Vector4 v) ? v : Vector4.zero; }

        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public void SetTexture(int nameID, Texture value) { SetTexture(PropertyName(nameID), value); }
        public Texture GetTexture(string name) { return textures.TryGetValue(name, out Texture t) ? t : null; }
        public Texture GetTexture(int nameID) { return GetTexture(PropertyName(nameID)); }

        public void SetTextureScale(string name, Vector2 value) { textureScales[name] = value; }
        public Vector2 GetTextureScale(string name) { return textureScales.TryGetValue(name, out Vector2 v) ? v : Vector2.one; }
        public void SetTextureOffset(string name, Vector2 value) { textureOffsets[name] = value; }
        public Vector2 GetTextureOffset(string name) { return textureOffsets.TryGetValue(name, out Vector2 v) ? v : Vector2.zero; }

        public void EnableKeyword(string keyword) { keywords.Add(keyword); }
        public void DisableKeyword(string keyword) { keywords.Remove(keyword); }
        public bool IsKeywordEnabled(string keyword) { return keywords.Contains(keyword); }

        public void CopyPropertiesFromMaterial(Material mat)
        {
            foreach (var p in mat.colors) colors[p.Key] = p.Value;
            foreach (var p in mat.floats) floats[p.Key] = p.Value;
            foreach (var p in mat.vectors) vectors[p.Key] = p.Value;
            foreach (var p in mat.textures) textures[p.Key] = p.Value;
            foreach (var p in mat.textureScales) textureScales[p.Key] = p.Value;
            foreach (var p in mat.textureOffsets) textureOffsets[p.Key] = p.Value;
        }

        public void Lerp(Material start, Material end, float t)
        {
            foreach (var p in start.colors)
            {
                if (end.colors.TryGetValue(p.Key, out Color e)) colors[p.Key] = Color.Lerp(p.Value, e, t);
            }
            foreach (var p in start.floats)
            {
                if (end.floats.TryGetValue(p.Key, out float e)) floats[p.Key] = Mathf.Lerp(p.Value, e, t);
            }
        }
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1,
        Mirror = 2,
        MirrorOnce = 3
    }

    public enum FilterMode
    {
        Point = 0,
        Bilinear = 1,
        Trilinear = 2
    }

    public enum TextureFormat
    {
        Alpha8 = 1,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5
    }

    public class Texture : Object
    {
        internal int widthValue;
        internal int heightValue;

        public virtual int width { get { return widthValue; } set { widthValue = value; } }
        public virtual int height { get { return heightValue; } set { heightValue = value; } }
        public TextureWrapMode wrapMode { get; set; }
        public FilterMode filterMode { get; set; } = FilterMode.Bilinear;
        public int anisoLevel { get; set; } = 1;
    }

    public class Texture2D : Texture
    {
        private Color[] pixels;

        public Texture2D(int width, int height) : this(width, height, TextureFormat.RGBA32, true) { }

        public Texture2D(int width, int height, TextureFormat textureFormat, bool mipChain)
        {
            widthValue = width;
            heightValue = height;
            format = textureFormat;
            pixels = new Color[Math.Max(0, width * height)];
        }

        public TextureFormat format { get; private set; }

        public Color GetPixel(int x, int y)
        {
            if (pixels.Length == 0) return Color.clear;
            x = Mathf.Clamp(x, 0, widthValue - 1);
            y = Mathf.Clamp(y, 0, heightValue - 1);
            return pixels[y * widthValue + x];
        }

        public void SetPixel(int x, int y, Color color)
        {
            if (x < 0 || y < 0 || x >= widthValue || y >= heightValue) return;
            pixels[y * widthValue + x] = color;
        }

        public Color[] GetPixels() { return (Color[])pixels.Clone(); }

        public void SetPixels(Color[] colors)
        {
            if (colors.Length != pixels.Length) throw new ArgumentException("Array size must be at least width*height");
            pixels = (Color[])colors.Clone();
        }

        public void Apply() { }
        public void Apply(bool updateMipmaps) { }
        public void Apply(bool updateMipmaps, bool makeNoLongerReadable) { }

        public bool Resize(int width, int height)
        {
            widthValue = width;
            heightValue = height;
            pixels = new Color[Math.Max(0, width * height)];
            return true;
        }

        public static Texture2D whiteTexture
        {
            get
            {
                var t = new Texture2D(4, 4);
                for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = Color.white;
                return t;
            }
        }

        public static Texture2D blackTexture
        {
            get
            {
                var t = new Texture2D(4, 4);
                for (int i = 0; i < t.pixels.Length; i++) t.pixels[i] = Color.black;
                return t;
            }
        }
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth)
        {
            widthValue = width;
            heightValue = height;
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public Vector2 pivot { get; private set; }
        public float pixelsPerUnit { get; private set; } = 100f;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot, float pixelsPerUnit = 100f)
        {
            return new Sprite
            {
                texture = texture,
                rect = rect,
                pivot = new Vector2(pivot.x * rect.width, pivot.y * rect.height),
                pixelsPerUnit = pixelsPerUnit,
                name = texture != null ? texture.name : ""
            };
        }
    }

    public class Mesh : Object
    {
        public Mesh() { }

        public Vector3[] vertices { get; set; } = new Vector3[0];
        public int[] triangles { get; set; } = new int[0];
        public Vector3[] normals { get; set; } = new Vector3[0];
        public Vector2[] uv { get; set; } = new Vector2[0];
        public Color[] colors { get; set; } = new Color[0];
        public int vertexCount { get { return vertices.Length; } }

        public void Clear()
        {
            vertices = new Vector3[0];
            triangles = new int[0];
            normals = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
        }

        public void RecalculateNormals() { }
        public void RecalculateBounds() { }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }

        public Mesh mesh
        {
            get
            {
                if (sharedMesh == null) sharedMesh = new Mesh();
                return sharedMesh;
            }
            set { sharedMesh = value; }
        }
    }

    public class Renderer : Component
    {
        internal Material[] materials_ = new Material[0];
        [NonSerialized] internal Material[] ownedInstances = new Material[0];

        public bool enabled { get; set; } = true;
        public bool isVisible { get { return enabled && go != null && go.activeInHierarchy; } }
        public int sortingOrder { get; set; }
        public string sortingLayerName { get; set; } = "Default";
        public int sortingLayerID { get; set; }
        public bool receiveShadows { get; set; } = true;
        public UnityEngine.Rendering.ShadowCastingMode shadowCastingMode { get; set; } = UnityEngine.Rendering.ShadowCastingMode.On;

        public Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        public Material sharedMaterial
        {
            get { return materials_.Length > 0 ? materials_[0] : null; }
            set
            {
                if (materials_.Length == 0) materials_ = new Material[1];
                materials_[0] = value;
            }
        }

        public Material[] sharedMaterials
        {
            get { return (Material[])materials_.Clone(); }
            set { materials_ = value == null ? new Material[0] : (Material[])value.Clone(); }
        }

        // The first access makes this renderer its own copy of the material.
        public Material material
        {
            get
            {
                if (materials_.Length == 0) return null;
                return Instance(0);
            }
            set { sharedMaterial = value; }
        }

        public Material[] materials
        {
            get
            {
                var result = new Material[materials_.Length];
                for (int i = 0; i < materials_.Length; i++) result[i] = Instance(i);
                return result;
            }
            set { sharedMaterials = value; }
        }

        private Material Instance(int index)
        {
            if (ownedInstances == null || ownedInstances.Length != materials_.Length)
            {
                var resized = new Material[materials_.Length];
                if (ownedInstances != null) Array.Copy(ownedInstances, resized, Math.Min(ownedInstances.Length, resized.Length));
                ownedInstances = resized;
            }
            Material current = materials_[index];
            if (current == null) return null;
            if (ReferenceEquals(ownedInstances[index], current)) return current;
            var copy = new Material(current);
            copy.name = current.name + " (Instance)";
            materials_[index] = copy;
            ownedInstances[index] = copy;
            return copy;
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
        public Mesh sharedMesh { get; set; }
        public Transform rootBone { get; set; }
        public Transform[] bones { get; set; } = new Transform[0];
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite { get; set; }
        public Color color { get; set; } = Color.white;
        public bool flipX { get; set; }
        public bool flipY { get; set; }
    }

    public class TrailRenderer : Renderer
    {
        public float time { get; set; } = 5f;
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public bool emitting { get; set; } = true;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;

        public void Clear() { }
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set
            {
                if (value < 0) value = 0;
                Array.Resize(ref positions, value);
            }
        }

        public int numPositions { get { return positionCount; } set { positionCount = value; } }
        public float startWidth { get; set; } = 1f;
        public float endWidth { get; set; } = 1f;
        public float widthMultiplier { get; set; } = 1f;
        public Color startColor { get; set; } = Color.white;
        public Color endColor { get; set; } = Color.white;
        public bool useWorldSpace { get; set; } = true;
        public bool loop { get; set; }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.SetPosition index out of bounds!");
                return;
            }
            positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index < 0 || index >= positions.Length)
            {
                Debug.LogError("LineRenderer.GetPosition index out of bounds!");
                return Vector3.zero;
            }
            return positions[index];
        }

        public void SetPositions(Vector3[] newPositions)
        {
            for (int i = 0; i < newPositions.Length && i < positions.Length; i++) positions[i] = newPositions[i];
        }

        public int GetPositions(Vector3[] buffer)
        {
            int n = Math.Min(buffer.Length, positions.Length);
            Array.Copy(positions, buffer, n);
            return n;
        }

        public void SetWidth(float start, float end)
        {
            startWidth = start;
            endWidth = end;
        }
    }

    public enum CameraClearFlags
    {
        Skybox = 1,
        Color = 2,
        SolidColor = 2,
        Depth = 3,
        Nothing = 4
    }

    public class Camera : Behaviour
    {
        public float fieldOfView { get; set; } = 60f;
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
        public bool orthographic { get; set; }
        public float orthographicSize { get; set; } = 5f;
        public float nearClipPlane { get; set; } = 0.3f;
        public float farClipPlane { get; set; } = 1000f;
        public float depth { get; set; }
        public int cullingMask { get; set; } = -1;
        public CameraClearFlags clearFlags { get; set; } = CameraClearFlags.Skybox;
        public RenderTexture targetTexture { get; set; }
        public Rect rect { get; set; } = new Rect(0f, 0f, 1f, 1f);
        public float aspect { get { return Screen.height == 0 ? 1f : (float)Screen.width / Screen.height; } }
        public int pixelWidth { get { return Screen.width; } }
        public int pixelHeight { get { return Screen.height; } }

        // The first enabled camera tagged "MainCamera" in the scene.
        public static Camera main
        {
            get
            {
                foreach (Object o in Host.FindAll(typeof(Camera), false))
                {
                    var c = (Camera)o;
                    if (c.enabled && c.CompareTag("MainCamera")) return c;
                }
                return null;
            }
        }

        public static Camera[] allCameras
        {
            get
            {
                var list = new List<Camera>();
                foreach (Object o in Host.FindAll(typeof(Camera), false))
                {
                    if (((Camera)o).enabled) list.Add((Camera)o);
                }
                return list.ToArray();
            }
        }

        // Perspective/orthographic projection onto the screen, in pixels (z = distance along the view axis).
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = transform.InverseTransformPoint(position);
            Vector2 ndc;
            if (orthographic)
            {
                ndc = new Vector2(local.x / (orthographicSize * aspect), local.y / orthographicSize);
            }
            else
            {
                float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                if (Math.Abs(local.z) < 1e-6f) return new Vector3(0f, 0f, local.z);
                ndc = new Vector2(local.x / (local.z * t * aspect), local.y / (local.z * t));
            }
            return new Vector3((ndc.x + 1f) * 0.5f * pixelWidth, (ndc.y + 1f) * 0.5f * pixelHeight, local.z);
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = position.x / Math.Max(1, pixelWidth) * 2f - 1f;
            float ny = position.y / Math.Max(1, pixelHeight) * 2f - 1f;
            Vector3 local;
            if (orthographic)
            {
                local = new Vector3(nx * orthographicSize * aspect, ny * orthographicSize, position.z);
            }
            else
            {
                float t = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
                local = new Vector3(nx * position.z * t * aspect, ny * position.z * t, position.z);
            }
            return transform.TransformPoint(local);
        }

        public Vector3 WorldToViewportPoint(Vector3 position)
        {
            Vector3 s = WorldToScreenPoint(position);
            return new Vector3(s.x / Math.Max(1, pixelWidth), s.y / Math.Max(1, pixelHeight), s.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 far = ScreenToWorldPoint(new Vector3(position.x, position.y, orthographic ? 0f : 1f));
            if (orthographic) return new Ray(far, transform.forward);
            return new Ray(transform.position, far - transform.position);
        }
    }

    public enum LightType
    {
        Spot = 0,
        Directional = 1,
        Point = 2
    }

    public class Light : Behaviour
    {
        public LightType type { get; set; } = LightType.Point;
        public Color color { get; set; } = Color.white;
        public float intensity { get; set; } = 1f;
        public float range { get; set; } = 10f;
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode
    {
        Off = 0,
        On = 1,
        TwoSided = 2,
        ShadowsOnly = 3
    }
}
