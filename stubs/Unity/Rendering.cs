// Stand-in for the Unity engine (UnityEngine): rendering state holders (Material, Shader, textures, renderers, LineRenderer, Camera). Not the real engine; it lets the game's code run.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Shader : Object
    {
        // No shader files exist: any name resolves to a shader object of that name.
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        // Properties by kind and name ("color:_Color", "texture:_MainTex", ...).
        private readonly Dictionary<string, object> properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            color = Color.white;
        }

        public Material(Material source)
        {
            foreach (var p in source.properties) properties[p.Key] = p.Value;
            shader = source.shader;
            name = source.name;
        }

        public Shader shader { get; set; }

        public Color color
        {
            get { return Get("color:_Color", new Color(0f, 0f, 0f, 0f)); }
            set { properties["color:_Color"] = value; }
        }

        private T Get<T>(string key, T fallback) { return properties.TryGetValue(key, out object v) ? (T)v : fallback; }

        public void SetFloat(string name, float value) { properties["float:" + name] = value; }
        public float GetFloat(string name) { return Get("float:" + name, 0f); }
        public void SetTexture(string name, Texture value) { properties["texture:" + name] = value; }
        public Texture GetTexture(string name) { return Get<Texture>("texture:" + name, null); }
        public void SetTextureScale(string name, Vector2 value) { properties["scale:" + name] = value; }
        public Vector2 GetTextureScale(string name) { return Get("scale:" + name, new Vector2(1f, 1f)); }
        public void SetTextureOffset(string name, Vector2 value) { properties["offset:" + name] = value; }
        public Vector2 GetTextureOffset(string name) { return Get("offset:" + name, new Vector2(0f, 0f)); }
    }

    public class Renderer : Component
    {
        internal Material[] materials_ = new Material[0];
        [NonSerialized] internal Material ownedInstance;

        public bool enabled { get; set; } = true;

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
            // Unity's Renderer.material also has a setter; this stub only reads it, and it copies
            // only the first material slot.
            get
            {
                Material current = sharedMaterial;
                if (current == null || ReferenceEquals(ownedInstance, current)) return current;
                ownedInstance = new Material(current) { name = current.name + " (Instance)" };
                materials_[0] = ownedInstance;
                return ownedInstance;
            }
        }
    }

    public class MeshRenderer : Renderer
    {
    }

    public class SkinnedMeshRenderer : Renderer
    {
    }

    public class SpriteRenderer : Renderer
    {
    }

    public class LineRenderer : Renderer
    {
        private Vector3[] positions = new Vector3[0];

        public int positionCount
        {
            get { return positions.Length; }
            set { Array.Resize(ref positions, Math.Max(0, value)); }
        }

        public void SetPosition(int index, Vector3 position)
        {
            if (index < 0 || index >= positions.Length) Debug.LogError("LineRenderer.SetPosition index out of bounds!");
            else positions[index] = position;
        }

        public Vector3 GetPosition(int index)
        {
            if (index >= 0 && index < positions.Length) return positions[index];
            Debug.LogError("LineRenderer.GetPosition index out of bounds!");
            return Vector3.zero;
        }
    }

    public class Camera : Behaviour
    {
        public Color backgroundColor { get; set; } = new Color(0.19215687f, 0.3019608f, 0.4745098f, 0f);
    }
}
