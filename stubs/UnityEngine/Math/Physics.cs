// Stand-in for UnityEngine's Physics, colliders, RaycastHit, LayerMask and Rigidbody (Unity engine): geometric queries, no physics engine.
using System;
using System.Collections.Generic;

namespace UnityEngine {
    public struct RaycastHit {
        public Vector3 point, normal;
        public float distance;
        public Collider collider;
    }

    public static class LayerMask {
        // Unity's built-in layers, then the game's own from 8 on.
        static readonly string[] names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Objects", "BG", "Touch" };
        public static int NameToLayer(string name) => Array.IndexOf(names, name);
    }

    public abstract class Collider : Component {
        public bool enabled { get; set; } = true;
        // Distance along the ray to the surface when entering from outside, with the surface normal there.
        internal abstract bool Cast(Ray ray, out float distance, out Vector3 normal);
        // Distance from p to the shape (0 inside).
        internal abstract float Gap(Vector3 p);
    }

    public class SphereCollider : Collider {
        public Vector3 center;
        public float radius = 0.5f;
        Vector3 C => transform.TransformPoint(center);
        float R { get { Vector3 s = transform.lossyScale; return radius * Mathf.Max(MathF.Abs(s.x), MathF.Abs(s.y), MathF.Abs(s.z)); } }
        internal override bool Cast(Ray ray, out float distance, out Vector3 normal) {
            Vector3 c = C, oc = ray.origin - c;
            float r = R, b = Vector3.Dot(oc, ray.direction), q = oc.sqrMagnitude - r * r, disc = b * b - q;
            distance = -b - MathF.Sqrt(Math.Max(disc, 0));
            normal = (ray.GetPoint(distance) - c).normalized;
            return q > 0 && disc >= 0 && distance >= 0; // a ray starting inside does not hit, as in Unity
        }
        internal override float Gap(Vector3 p) => Math.Max(0, Vector3.Distance(p, C) - R);
    }

    public static class Physics {
        static IEnumerable<Collider> Live(int mask) {
            foreach (var c in Object.FindObjectsOfType<Collider>())
                if (c.enabled && (mask & (1 << c.gameObject.layer)) != 0) yield return c;
        }
        public static bool Raycast(Ray ray, out RaycastHit hit, float maxDistance, int layerMask) {
            hit = default;
            bool any = false;
            foreach (var c in Live(layerMask))
                if (c.Cast(ray, out float d, out Vector3 n) && d <= maxDistance && (!any || d < hit.distance)) {
                    any = true;
                    hit = new RaycastHit { point = ray.GetPoint(d), normal = n, distance = d, collider = c };
                }
            return any;
        }
        public static Collider[] OverlapSphere(Vector3 position, float radius) {
            var list = new List<Collider>();
            foreach (var c in Live(~(1 << 2))) if (c.Gap(position) <= radius) list.Add(c);
            return list.ToArray();
        }
    }

    // A force acts for one physics step; velocity and gravity move the body each frame; no collisions.
    public class Rigidbody : Component {
        public float mass = 1;
        public bool useGravity = true;
        public Vector3 velocity;
        [NonSerialized] bool hooked;
        public Vector3 position { get => transform.position; set => transform.position = value; }
        public void AddForce(Vector3 f) {
            velocity += f / mass * Time.fixedDeltaTime;
            if (!hooked) { hooked = true; Engine.onUpdate += Step; }
        }
        void Step() {
            if (!this) { Engine.onUpdate -= Step; return; }
            if (!gameObject.activeInHierarchy) return;
            if (useGravity) velocity.y -= 9.81f * Time.deltaTime;
            position += velocity * Time.deltaTime;
        }
    }
}
