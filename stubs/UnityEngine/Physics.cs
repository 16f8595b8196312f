// A stand-in for the Unity engine's physics: colliders are their world bounding boxes, which
// raycasts and trigger contacts test; nothing moves by itself.
using System;
using System.Linq;

namespace UnityEngine
{
    public abstract class Collider : Component
    {
        public bool isTrigger;

        public abstract Bounds bounds { get; }

        /// <summary>
        /// The box around the given local points carried into the world.
        /// </summary>
        protected Bounds WorldBounds(Vector3[] points)
        {
            Vector3 first = transform.TransformPoint(points.Length > 0 ? points[0] : Vector3.zero);
            var b = new Bounds(first, first);
            foreach (Vector3 p in points) b.Encapsulate(transform.TransformPoint(p));
            return b;
        }
    }

    public class BoxCollider : Collider
    {
        public Vector3 size = Vector3.one;

        public override Bounds bounds
        {
            get
            {
                Vector3 e = size * 0.5f;
                var corners = new Vector3[8];
                for (int i = 0; i < 8; i++)
                    corners[i] = new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z);
                return WorldBounds(corners);
            }
        }
    }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;

        public override Bounds bounds
        {
            get
            {
                Vector3 s = transform.lossyScale;
                float r = radius * Math.Max(Math.Abs(s.x), Math.Max(Math.Abs(s.y), Math.Abs(s.z)));
                Vector3 c = transform.position, e = new Vector3(r, r, r);
                return new Bounds(c - e, c + e);
            }
        }
    }

    /// <summary>
    /// Bounded by its object's MeshFilter mesh.
    /// </summary>
    public class MeshCollider : Collider
    {
        public bool convex;

        public override Bounds bounds => WorldBounds(GetComponent<MeshFilter>()?.sharedMesh?.vertices ?? new Vector3[0]);
    }

    /// <summary>
    /// Marks an object whose colliders take part in trigger contacts.
    /// </summary>
    public class Rigidbody : Component
    {
        public bool isKinematic;
    }

    public class Collision { }

    public struct RaycastHit
    {
        public Collider collider { get; internal set; }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };

        public static int NameToLayer(string layerName) => Array.IndexOf(Engine.LayerNames, layerName);
    }

    public static class Physics
    {
        /// <summary>
        /// The nearest active collider on a layer in the mask whose bounds the ray enters.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance, int layerMask)
        {
            hitInfo = default;
            float best = maxDistance;
            bool found = false;
            foreach (Collider c in Object.FindObjectsOfType<Collider>().Where(c => (layerMask & (1 << c.gameObject.layer)) != 0))
            {
                if (!c.bounds.IntersectRay(ray, out float d) || d > best) continue;
                best = d;
                found = true;
                hitInfo = new RaycastHit { collider = c };
            }
            return found;
        }
    }
}
