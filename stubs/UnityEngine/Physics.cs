// Stand-in for the Unity engine (not Unity itself): box colliders, triggers and raycasts, no dynamics.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Collider : Component
    {
        public bool enabled = true;
        public bool isTrigger;

        internal virtual void GetBounds(out Vector3 min, out Vector3 max)
        {
            min = transform.position;
            max = transform.position;
        }

        internal bool Usable
        {
            get { return enabled && !destroyed && gameObject.activeInHierarchy; }
        }
    }

    // Kotak sejajar sumbu di posisi objek (rotasi diabaikan).
    public sealed class BoxCollider : Collider
    {
        public Vector3 center = Vector3.zero;
        public Vector3 size = new Vector3(1f, 1f, 1f);

        internal override void GetBounds(out Vector3 min, out Vector3 max)
        {
            Vector3 c = transform.position + center;
            Vector3 half = size * 0.5f;
            min = c - half;
            max = c + half;
        }
    }

    public sealed class Rigidbody : Component
    {
        public bool isKinematic;
        public bool useGravity = true;
        public Vector3 centerOfMass;
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction)
        {
            this.origin = origin;
            this.direction = direction.normalized;
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
        public Vector3 point;
        /// <summary>
        /// Distance is internal in this stub, whereas Unity exposes RaycastHit.distance publicly.
        /// </summary>
        internal float distance;

        public Transform transform
        {
            get { return collider != null ? collider.transform : null; }
        }
    }

    public static class Physics
    {
        internal static readonly HashSet<(Collider, Collider)> pairs = new HashSet<(Collider, Collider)>();

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance)
        {
            hitInfo = default(RaycastHit);
            bool found = false;
            foreach (Collider c in AllColliders())
            {
                // Trigger colliders are always skipped here, while Unity's raycasts hit triggers
                // by default.
                if (c.isTrigger)
                {
                    continue;
                }
                c.GetBounds(out Vector3 min, out Vector3 max);
                // A ray that starts inside a box gets a hit at distance 0, while Unity does not
                // report colliders that contain the ray's origin.
                if (Intersect(ray, min, max, out float distance) && distance <= maxDistance && (!found || distance < hitInfo.distance))
                {
                    found = true;
                    hitInfo = new RaycastHit { collider = c, distance = distance, point = ray.origin + ray.direction * distance };
                }
            }
            return found;
        }

        private static bool Intersect(Ray ray, Vector3 min, Vector3 max, out float distance)
        {
            float near = 0f;
            float far = float.MaxValue;
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] lo = { min.x, min.y, min.z };
            float[] hi = { max.x, max.y, max.z };
            for (int i = 0; i < 3; i++)
            {
                if (Math.Abs(d[i]) < 1e-8f)
                {
                    if (o[i] < lo[i] || o[i] > hi[i])
                    {
                        distance = 0f;
                        return false;
                    }
                    continue;
                }
                float t1 = (lo[i] - o[i]) / d[i];
                float t2 = (hi[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }

        private static List<Collider> AllColliders()
        {
            return Engine.Components<Collider>().FindAll(c => c.Usable);
        }

        private static bool Overlap(Collider a, Collider b)
        {
            a.GetBounds(out Vector3 amin, out Vector3 amax);
            b.GetBounds(out Vector3 bmin, out Vector3 bmax);
            return amin.x <= bmax.x && amax.x >= bmin.x && amin.y <= bmax.y && amax.y >= bmin.y && amin.z <= bmax.z && amax.z >= bmin.z;
        }

        // Setiap frame: trigger yang bertumpuk dengan collider objek lain mengirim Enter/Stay/Exit ke kedua objek.
        internal static void Simulate()
        {
            List<Collider> all = AllColliders();
            List<(Collider, Collider)> now = new List<(Collider, Collider)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider a = all[i];
                    Collider b = all[j];
                    // Pairs are formed without any Rigidbody, whereas Unity sends trigger messages
                    // only when one of the two colliders has a Rigidbody.
                    if ((a.isTrigger || b.isTrigger) && a.gameObject != b.gameObject && Overlap(a, b))
                    {
                        now.Add((a, b));
                    }
                }
            }
            foreach ((Collider, Collider) pair in new List<(Collider, Collider)>(pairs))
            {
                if (!now.Contains(pair))
                {
                    pairs.Remove(pair);
                    if (pair.Item1.Usable && pair.Item2.Usable)
                    {
                        Send(pair, "OnTriggerExit");
                    }
                }
            }
            foreach ((Collider, Collider) pair in now)
            {
                Send(pair, pairs.Add(pair) ? "OnTriggerEnter" : "OnTriggerStay");
            }
        }

        private static void Send((Collider, Collider) pair, string message)
        {
            foreach (Component c in pair.Item1.gameObject.components.ToArray())
            {
                // Disabled behaviours are passed over here, whereas Unity also sends trigger
                // messages to disabled MonoBehaviours.
                if (c is Behaviour b && b.isActiveAndEnabled)
                {
                    Engine.Call(b, message, pair.Item2);
                }
            }
            foreach (Component c in pair.Item2.gameObject.components.ToArray())
            {
                if (c is Behaviour b && b.isActiveAndEnabled)
                {
                    Engine.Call(b, message, pair.Item1);
                }
            }
        }
    }
}
