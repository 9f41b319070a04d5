// Stand-in for Unity's engine (UnityEngine): plain physics on collider bounds, not the engine's solver.
using System;
using System.Linq;

namespace UnityEngine {
    public class Collider : Component {
        public bool isTrigger;

        public virtual Bounds bounds { get { return new Bounds(transform.position, Vector3.zero); } }

        /// <summary>
        /// The world box around the given local points.
        /// </summary>
        internal Bounds WorldBounds(Vector3[] points) {
            Matrix4x4 m = transform.localToWorldMatrix;
            Bounds b = new Bounds(m.MultiplyPoint(points[0]), Vector3.zero);
            foreach (Vector3 p in points) { b.Encapsulate(m.MultiplyPoint(p)); }
            return b;
        }
    }

    public class BoxCollider : Collider {
        public Vector3 center;
        public Vector3 size = Vector3.one;

        public override Bounds bounds {
            get {
                Vector3 e = size / 2f;
                return WorldBounds(Enumerable.Range(0, 8).Select(i =>
                    center + new Vector3((i & 1) == 0 ? -e.x : e.x, (i & 2) == 0 ? -e.y : e.y, (i & 4) == 0 ? -e.z : e.z)).ToArray());
            }
        }
    }

    /// <summary>
    /// Takes the mesh of the MeshFilter beside it.
    /// </summary>
    public class MeshCollider : Collider {
        public override Bounds bounds {
            get {
                MeshFilter f = GetComponent<MeshFilter>();
                return f == null || f.sharedMesh == null ? base.bounds : WorldBounds(f.sharedMesh.vertices);
            }
        }
    }

    public class Rigidbody : Component {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public float mass = 1f;
        public float sleepVelocity;
        public float sleepAngularVelocity;
        bool _sleeping;

        public void AddForce(Vector3 force) {
            velocity += force / mass * Time.deltaTime;
            _sleeping = false;
        }

        public void Sleep() { _sleeping = true; }
        public void WakeUp() { _sleeping = false; }
        public bool IsSleeping() { return _sleeping; }

        /// <summary>
        /// One step of an awake body, a sphere of radius half its scale: it rests on the highest top of a
        /// solid collider under its centre, its horizontal speed decaying there, and falls elsewhere.
        /// </summary>
        internal void Step(float dt) {
            if (_sleeping) { return; }
            Vector3 p = transform.position;
            float r = transform.localScale.y / 2f;
            float ground = float.NegativeInfinity;
            foreach (Collider c in Host.Live<Collider>()) {
                Bounds b = c.bounds;
                if (!c.isTrigger && c.gameObject != gameObject && p.x >= b.min.x && p.x <= b.max.x
                    && p.z >= b.min.z && p.z <= b.max.z && b.max.y <= p.y - r + 0.01f) {
                    ground = Math.Max(ground, b.max.y);
                }
            }
            if (p.y - r <= ground + 0.01f) {
                velocity = new Vector3(velocity.x * (1f - dt), Math.Max(velocity.y, 0f), velocity.z * (1f - dt));
            } else {
                velocity.y -= 9.81f * dt;
            }
            p += velocity * dt;
            if (p.y - r < ground) {
                p.y = ground + r;
                velocity.y = 0f;
            }
            transform.position = p;
        }
    }

    public static class Physics {
        /// <summary>
        /// Whether the ray meets a collider's bounds within the distance. A collider holding the origin
        /// is skipped.
        /// </summary>
        public static bool Raycast(Vector3 origin, Vector3 direction, float distance) {
            Vector3 d = direction.normalized;
            foreach (Collider c in Host.Live<Collider>()) {
                Bounds b = c.bounds;
                if (b.Contains(origin)) { continue; }
                float near = 0f, far = distance;
                for (int i = 0; i < 3 && near <= far; i++) {
                    if (Math.Abs(d[i]) < 1E-06f) {
                        if (origin[i] < b.min[i] || origin[i] > b.max[i]) { far = -1f; }
                    } else {
                        float t1 = (b.min[i] - origin[i]) / d[i], t2 = (b.max[i] - origin[i]) / d[i];
                        near = Math.Max(near, Math.Min(t1, t2));
                        far = Math.Min(far, Math.Max(t1, t2));
                    }
                }
                if (near <= far) { return true; }
            }
            return false;
        }

        /// <summary>
        /// Colliders whose bounds come within the radius, triggers included.
        /// </summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius) {
            return Host.Live<Collider>().Where(c => {
                Bounds b = c.bounds;
                Vector3 lo = b.min, hi = b.max;
                Vector3 q = new Vector3(Math.Clamp(position.x, lo.x, hi.x), Math.Clamp(position.y, lo.y, hi.y), Math.Clamp(position.z, lo.z, hi.z));
                return (q - position).magnitude <= radius;
            }).ToArray();
        }
    }
}
