// Stand-in for the Unity engine, which cannot be had here: a plain replacement written from what
// src/ calls, with only those members. This file holds the rendering data, animation and
// attributes; they keep their values, and nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;

namespace UnityEngine
{
    public class Mesh : Object
    {
        int[][] m_subMeshes = { new int[0] };
        public Vector3[] vertices = new Vector3[0];
        public Vector2[] uv = new Vector2[0];
        public Color[] colors = new Color[0];

        public int subMeshCount
        {
            get => m_subMeshes.Length;
            set
            {
                int old = m_subMeshes.Length;
                Array.Resize(ref m_subMeshes, value);
                for (int i = old; i < value; i++) m_subMeshes[i] = new int[0];
            }
        }

        // All submeshes in order; setting it leaves one submesh.
        public int[] triangles
        {
            get => m_subMeshes.SelectMany(t => t).ToArray();
            set => m_subMeshes = new[] { value };
        }

        public int[] GetTriangles(int submesh) => m_subMeshes[submesh];
        public void SetTriangles(int[] triangles, int submesh) => m_subMeshes[submesh] = triangles;

        public void Clear()
        {
            vertices = new Vector3[0];
            uv = new Vector2[0];
            colors = new Color[0];
            m_subMeshes = new[] { new int[0] };
        }
    }

    public class MeshFilter : Component
    {
        public Mesh sharedMesh { get; set; }
        public Mesh mesh { get => sharedMesh ?? (sharedMesh = new Mesh()); set => sharedMesh = value; }
    }

    public class Renderer : Component
    {
        Material[] m_materials = new Material[0];
        bool m_instanced; // whether m_materials are this renderer's own

        public bool enabled { get; set; } = true;
        public Material[] sharedMaterials { get => m_materials; set { m_materials = value; m_instanced = false; } }

        // The first read gives this renderer its own copies of the shared materials.
        public Material[] materials
        {
            get
            {
                if (!m_instanced) m_materials = Array.ConvertAll(m_materials, m => m == null ? null : new Material(m));
                m_instanced = true;
                return m_materials;
            }
        }

        public Material material
        {
            get => materials.Length > 0 ? materials[0] : null;
            set
            {
                m_materials = new[] { value };
                m_instanced = true;
            }
        }

        internal override Component Copy(GameObject owner)
        {
            Renderer copy = (Renderer)base.Copy(owner);
            copy.m_instanced = false;
            return copy;
        }
    }

    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystem : Component { }

    public class Shader : Object
    {
        internal static readonly Dictionary<string, Shader> s_loaded = new Dictionary<string, Shader>();

        Shader() { }

        public static Shader Find(string name) => s_loaded.TryGetValue(name, out Shader shader) ? shader : null;

        // A shader made from source is named by its source and held by name from then on.
        internal static Shader Compile(string source)
        {
            Shader shader = new Shader { name = Regex.Match(source, "Shader\\s*\"([^\"]*)\"").Groups[1].Value };
            s_loaded[shader.name] = shader;
            return shader;
        }
    }

    public class Material : Object
    {
        readonly Dictionary<string, object> m_values;
        public Shader shader;
        public int renderQueue = 2000;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader.name;
            m_values = new Dictionary<string, object>();
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            renderQueue = source.renderQueue;
            m_values = new Dictionary<string, object>(source.m_values);
        }

        public Material(string contents) : this(Shader.Compile(contents)) { }

        public Texture mainTexture { get => GetTexture("_MainTex"); set => SetTexture("_MainTex", value); }

        public void SetColor(string name, Color value) => m_values[name] = value;
        public Color GetColor(string name) => Get<Color>(name);
        public void SetTexture(string name, Texture value) => m_values[name] = value;
        public Texture GetTexture(string name) => Get<Texture>(name);
        public void SetFloat(string name, float value) => m_values[name] = value;
        public float GetFloat(string name) => Get<float>(name);

        T Get<T>(string name) => m_values.TryGetValue(name, out object value) ? (T)value : default(T);
    }

    public class Texture : Object { }

    public class Texture2D : Texture
    {
        readonly Color[] m_pixels; // row by row from the bottom-left corner

        public Texture2D(int width, int height)
        {
            this.width = width;
            this.height = height;
            m_pixels = new Color[width * height];
        }

        public int width { get; }
        public int height { get; }

        public Color[] GetPixels(int x, int y, int blockWidth, int blockHeight)
        {
            Color[] block = new Color[blockWidth * blockHeight];
            for (int i = 0; i < block.Length; i++) block[i] = m_pixels[(y + i / blockWidth) * width + x + i % blockWidth];
            return block;
        }

        public void SetPixels(int x, int y, int blockWidth, int blockHeight, Color[] colors)
        {
            for (int i = 0; i < blockWidth * blockHeight; i++) m_pixels[(y + i / blockWidth) * width + x + i % blockWidth] = colors[i];
        }

        // The pixels above are all there is: there is no graphics card to upload them to.
        public void Apply() { }
    }

    public class Animation : Behaviour
    {
        public bool playAutomatically = true;
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;
        public void Stop() => isPlaying = false;

        void OnEnable()
        {
            if (playAutomatically) Play();
        }
    }

    public struct Keyframe
    {
        public float time, value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    public class AnimationCurve
    {
        readonly Keyframe[] m_keys;

        public AnimationCurve(params Keyframe[] keys) => m_keys = keys;

        // Keys made from a time and a value have flat tangents, which makes the curve between two
        // keys a smoothstep; before the first key and after the last it holds their values.
        public float Evaluate(float time)
        {
            if (m_keys.Length == 0) return 0;
            if (time <= m_keys[0].time) return m_keys[0].value;
            for (int i = 1; i < m_keys.Length; i++)
                if (time <= m_keys[i].time)
                {
                    Keyframe a = m_keys[i - 1], b = m_keys[i];
                    float s = (time - a.time) / (b.time - a.time);
                    return a.value + (b.value - a.value) * s * s * (3 - 2 * s);
                }
            return m_keys[m_keys.Length - 1].value;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float m_seconds;

        public WaitForSeconds(float seconds) => m_seconds = seconds;
    }

    public enum HideFlags { HideAndDontSave = 61 }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type m_type;

        public RequireComponent(Type requiredComponent) => m_type = requiredComponent;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class AddComponentMenu : Attribute
    {
        public AddComponentMenu(string menuName) { }
    }
}
