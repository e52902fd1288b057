// Stand-in for the Unity engine, written for this game's calls: meshes with bounds and normals,
// renderers and materials that keep the values set on them, particle systems and the camera's
// projection. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    [Flags]
    public enum HideFlags { None = 0, HideAndDontSave = 61 }

    public class Shader : Object
    {
        /// <summary>
        /// This stub always returns a new shader, whatever the name. Unity's Shader.Find returns
        /// null when no shader has that name.
        /// </summary>
        public static Shader Find(string name) { return new Shader { name = name }; }
    }

    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();

        public Shader shader;
        public HideFlags hideFlags;

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader?.name ?? string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            floats = new Dictionary<string, float>(source.floats);
            colors = new Dictionary<string, Color>(source.colors);
        }

        public void SetFloat(string propertyName, float value) { floats[propertyName] = value; }

        public float GetFloat(string propertyName) { return floats.TryGetValue(propertyName, out float v) ? v : 0f; }

        public void SetColor(string propertyName, Color value) { colors[propertyName] = value; }
    }

    public class Mesh : Object
    {
        private Vector3[] vertexArray = new Vector3[0];

        public int[] triangles = new int[0];
        public Vector2[] uv = new Vector2[0];
        public Vector3[] normals = new Vector3[0];
        public Bounds bounds;

        /// <summary>Setting the vertices recomputes the bounds, as Unity does.</summary>
        public Vector3[] vertices {
            get { return (Vector3[])vertexArray.Clone(); }
            set {
                vertexArray = (Vector3[])value.Clone();
                RecalculateBounds();
            }
        }

        internal Mesh copy()
        {
            Mesh m = new Mesh { name = name, triangles = (int[])triangles.Clone(), uv = (Vector2[])uv.Clone(), normals = (Vector3[])normals.Clone() };
            m.vertices = vertexArray;
            return m;
        }

        public void Clear()
        {
            vertexArray = new Vector3[0];
            triangles = new int[0];
            uv = new Vector2[0];
            normals = new Vector3[0];
            bounds = new Bounds();
        }

        public void RecalculateBounds()
        {
            if (vertexArray.Length == 0) {
                bounds = new Bounds();
                return;
            }
            Bounds b = new Bounds(vertexArray[0], Vector3.zero);
            foreach (Vector3 v in vertexArray) {
                b.Encapsulate(v);
            }
            bounds = b;
        }

        /// <summary>Each vertex normal is the normalized sum of the normals of its triangles.</summary>
        public void RecalculateNormals()
        {
            Vector3[] sums = new Vector3[vertexArray.Length];
            for (int i = 0; i + 2 < triangles.Length; i += 3) {
                Vector3 a = vertexArray[triangles[i]], b = vertexArray[triangles[i + 1]], c = vertexArray[triangles[i + 2]];
                Vector3 n = Vector3.Cross(b - a, c - a).normalized;
                sums[triangles[i]] += n;
                sums[triangles[i + 1]] += n;
                sums[triangles[i + 2]] += n;
            }
            normals = sums.Select(n => n.normalized).ToArray();
        }
    }

    public class MeshFilter : Component
    {
        private Mesh meshInstance;

        public Mesh sharedMesh;

        /// <summary>The filter's own copy of the shared mesh, made on first use.</summary>
        public Mesh mesh {
            get {
                if (meshInstance == null) {
                    meshInstance = sharedMesh == null ? new Mesh() : sharedMesh.copy();
                    sharedMesh = meshInstance;
                }
                return meshInstance;
            }
            set {
                meshInstance = value;
                sharedMesh = value;
            }
        }

        internal override Component cloneComponent()
        {
            MeshFilter clone = (MeshFilter)base.cloneComponent();
            clone.meshInstance = null;
            return clone;
        }
    }

    public class Renderer : Component
    {
        private Material materialInstance;

        public bool enabled = true;
        public Material sharedMaterial;

        /// <summary>The renderer's own copy of the shared material, made on first use.</summary>
        public Material material {
            get {
                if (materialInstance == null) {
                    materialInstance = sharedMaterial == null ? new Material((Shader)null) : new Material(sharedMaterial);
                    sharedMaterial = materialInstance;
                }
                return materialInstance;
            }
            set {
                materialInstance = value;
                sharedMaterial = value;
            }
        }

        /// <summary>The world-space box around the object's mesh.</summary>
        public Bounds bounds {
            get {
                Mesh m = GetComponent<MeshFilter>()?.sharedMesh;
                return (m == null ? new Bounds() : m.bounds).transformed(transform.localToWorldMatrix);
            }
        }

        internal override Component cloneComponent()
        {
            Renderer clone = (Renderer)base.cloneComponent();
            clone.materialInstance = null;
            return clone;
        }
    }

    public class MeshRenderer : Renderer { }

    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() { isPlaying = true; }

        public void Stop() { isPlaying = false; }
    }

    public class TextAsset : Object
    {
        public byte[] bytes;

        public string text { get { return System.Text.Encoding.UTF8.GetString(bytes); } }
    }

    public class Camera : Behaviour
    {
        public float fieldOfView = 60f;
        public float nearClipPlane = 0.3f;

        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main {
            get { return Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera")); }
        }

        public float aspect { get { return (float)Screen.width / Screen.height; } }

        /// <summary>A ray from the camera through a screen point (pixels, origin bottom-left).</summary>
        public Ray ScreenPointToRay(Vector3 position)
        {
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = (position.x / Screen.width * 2f - 1f) * tan * aspect;
            float y = (position.y / Screen.height * 2f - 1f) * tan;
            Vector3 direction = transform.rotation * new Vector3(x, y, 1f);
            return new Ray(transform.position + direction.normalized * nearClipPlane, direction);
        }

        /// <summary>The screen point (pixels) of a world point; z is its depth in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 local = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float tan = Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad);
            float x = local.x / (local.z * tan * aspect);
            float y = local.y / (local.z * tan);
            return new Vector3((x + 1f) * 0.5f * Screen.width, (y + 1f) * 0.5f * Screen.height, local.z);
        }
    }
}
