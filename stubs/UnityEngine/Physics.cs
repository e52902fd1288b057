// Stand-in for the Unity engine, written for this game's calls: box and sphere colliders on active
// objects, and the ray, sphere-cast and overlap queries against them with layer masks.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal, Ignore, Collide }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
        public Collider collider;

        public Transform transform { get { return collider?.transform; } }
    }

    public abstract class Collider : Component
    {
        public bool enabled = true;

        /// <summary>The world-space box around the collider.</summary>
        public abstract Bounds bounds { get; }

        /// <summary>Distance along the ray to the shape grown by radius, or -1 when missed.</summary>
        internal abstract float cast(Ray ray, float radius);
    }

    public class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = Vector3.one;

        public override Bounds bounds {
            get { return new Bounds(center, size).transformed(transform.localToWorldMatrix); }
        }

        internal override float cast(Ray ray, float radius)
        {
            Matrix4x4 toLocal = transform.worldToLocalMatrix;
            Vector3 origin = toLocal.MultiplyPoint3x4(ray.origin);
            Vector3 direction = toLocal.MultiplyVector(ray.direction);
            Vector3 scale = transform.lossyScale;
            // This stub grows the box by the cast radius on every axis, which gives a
            // square-cornered box. Unity sweeps a rounded shape, so here a sphere cast passing
            // near an edge or corner can hit earlier, or hit where Unity would miss.
            Vector3 half = size * 0.5f + new Vector3(radius / Math.Abs(scale.x), radius / Math.Abs(scale.y), radius / Math.Abs(scale.z));
            float near = float.NegativeInfinity, far = float.PositiveInfinity;
            for (int axis = 0; axis < 3; axis++) {
                float o = origin[axis] - center[axis], d = direction[axis];
                if (Math.Abs(d) < 1e-9f) {
                    if (Math.Abs(o) > half[axis]) {
                        return -1f;
                    }
                    continue;
                }
                float t1 = (-half[axis] - o) / d, t2 = (half[axis] - o) / d;
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            if (near > far || far < 0f) {
                return -1f;
            }
            // A ray that starts inside the box hits it at distance 0 in this stub. Unity's
            // raycasts do not detect a collider that contains the ray's origin.
            return Math.Max(near, 0f);
        }
    }

    public class SphereCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public float radius = 0.5f;

        private float worldRadius {
            get {
                Vector3 s = transform.lossyScale;
                return radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
            }
        }

        public override Bounds bounds {
            get { return new Bounds(transform.TransformPoint(center), Vector3.one * worldRadius * 2f); }
        }

        internal override float cast(Ray ray, float castRadius)
        {
            Vector3 c = transform.TransformPoint(center);
            float r = worldRadius + castRadius;
            Vector3 oc = ray.origin - c;
            float b = Vector3.Dot(oc, ray.direction);
            float q = Vector3.Dot(oc, oc) - r * r;
            float disc = b * b - q;
            if (disc < 0f) {
                return -1f;
            }
            float t = -b - (float)Math.Sqrt(disc);
            if (t < 0f) {
                t = -b + (float)Math.Sqrt(disc);
                // A ray that starts inside the sphere gives distance 0 in this stub. Unity's
                // raycasts do not detect a collider that contains the origin.
                return t < 0f ? -1f : 0f;
            }
            return t;
        }
    }

    public static class Physics
    {
        private const int DefaultRaycastLayers = ~(1 << 2);

        /// <summary>
        /// The queryTriggerInteraction argument is ignored in this stub, and colliders here have no
        /// trigger setting.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            List<RaycastHit> hits = cast(ray, 0f, maxDistance, layerMask);
            hitInfo = hits.OrderBy(h => h.distance).FirstOrDefault();
            return hits.Count > 0;
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            return Raycast(new Ray(origin, direction), out hitInfo, maxDistance, layerMask, QueryTriggerInteraction.UseGlobal);
        }

        /// <summary>Fills results with the hits, in no particular order, and returns how many.</summary>
        public static int RaycastNonAlloc(Ray ray, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return fill(cast(ray, 0f, maxDistance, layerMask), results);
        }

        public static int SphereCastNonAlloc(Ray ray, float radius, RaycastHit[] results, float maxDistance, int layerMask, QueryTriggerInteraction queryTriggerInteraction)
        {
            return fill(cast(ray, radius, maxDistance, layerMask), results);
        }

        public static Collider[] OverlapSphere(Vector3 position, float radius)
        {
            // This stub tests the sphere against each collider's world-space bounding box, not the
            // collider's shape. A rotated box or a sphere collider can therefore count as
            // overlapping here when Unity would not report it.
            return colliders(DefaultRaycastLayers).Where(c => {
                Bounds b = c.bounds;
                Vector3 closest = new Vector3(Mathf.Clamp(position.x, b.min.x, b.max.x), Mathf.Clamp(position.y, b.min.y, b.max.y), Mathf.Clamp(position.z, b.min.z, b.max.z));
                return (closest - position).sqrMagnitude <= radius * radius;
            }).ToArray();
        }

        private static int fill(List<RaycastHit> hits, RaycastHit[] results)
        {
            int count = Math.Min(hits.Count, results.Length);
            for (int i = 0; i < count; i++) {
                results[i] = hits[i];
            }
            return count;
        }

        private static IEnumerable<Collider> colliders(int layerMask)
        {
            return Engine.allObjects.Where(o => o.activeInHierarchy && (layerMask & (1 << o.layer)) != 0)
                .SelectMany(o => o.components).OfType<Collider>().Where(c => c.enabled);
        }

        private static List<RaycastHit> cast(Ray ray, float radius, float maxDistance, int layerMask)
        {
            List<RaycastHit> hits = new List<RaycastHit>();
            foreach (Collider c in colliders(layerMask)) {
                float t = c.cast(ray, radius);
                if (t >= 0f && t <= maxDistance) {
                    Vector3 point = ray.GetPoint(t);
                    // The normal is the reverse of the ray direction in this stub, not the surface
                    // normal of the collider at the hit point that Unity reports.
                    hits.Add(new RaycastHit { collider = c, distance = t, point = point, normal = -ray.direction });
                }
            }
            return hits;
        }
    }

    public static class LayerMask
    {
        private static Dictionary<string, int> layers;

        /// <summary>The layer's index by name, from the project's layer names; -1 for an unknown name.</summary>
        public static int NameToLayer(string layerName)
        {
            if (layers == null) {
                layers = ProjectSettings.read("TagManager.txt", "layer")
                    .ToDictionary(entry => entry.Value, entry => int.Parse(entry.Key));
            }
            return layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
    }

    /// <summary>Reads the plain-text project settings copied beside the program.</summary>
    internal static class ProjectSettings
    {
        internal static List<KeyValuePair<string, string>> read(string file, string kind)
        {
            string path = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", file);
            List<KeyValuePair<string, string>> entries = new List<KeyValuePair<string, string>>();
            foreach (string line in File.ReadAllLines(path)) {
                string[] parts = line.Split(new[] { ' ' }, 3, StringSplitOptions.RemoveEmptyEntries);
                if (parts.Length == 3 && parts[0] == kind) {
                    entries.Add(new KeyValuePair<string, string>(parts[1], parts[2]));
                }
            }
            return entries;
        }
    }

    public static class QualitySettings
    {
        private static int level = -1;

        public static string[] names {
            get { return ProjectSettings.read("QualitySettings.txt", "quality").Select(e => e.Value).ToArray(); }
        }

        public static int GetQualityLevel()
        {
            if (level < 0) {
                level = int.Parse(ProjectSettings.read("QualitySettings.txt", "default")[0].Key);
            }
            return level;
        }
    }
}
