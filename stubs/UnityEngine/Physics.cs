// Stand-in for Unity's UnityEngine.Physics (queries, layer collision matrix, trigger messages), RaycastHit and
// QueryTriggerInteraction. Written for the .NET build; Unity is not on these machines.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum QueryTriggerInteraction { UseGlobal = 0, Ignore = 1, Collide = 2 }

    public struct RaycastHit
    {
        public Vector3 point { get; set; }
        public Vector3 normal { get; set; }
        public float distance { get; set; }
        public Collider collider { get; internal set; }
        /// <summary>
        /// This stub gives the collider's transform, while Unity gives the transform of the
        /// attached Rigidbody when there is one, so the two differ for a collider on a child of the
        /// body.
        /// </summary>
        public Transform transform => collider != null ? collider.transform : null;
        public Rigidbody rigidbody => collider != null ? collider.attachedRigidbody : null;
    }

    public static class Physics
    {
        public const int IgnoreRaycastLayer = 1 << 2;
        public const int DefaultRaycastLayers = ~IgnoreRaycastLayer;
        public const int AllLayers = ~0;

        public static Vector3 gravity = new Vector3(0f, -9.81f, 0f);
        public static bool queriesHitTriggers = true;

        private static readonly bool[] ignored = new bool[32 * 32];

        public static void IgnoreLayerCollision(int layer1, int layer2, bool ignore = true)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31)
                throw new ArgumentException("Layer numbers must be between 0 and 31.");
            ignored[layer1 * 32 + layer2] = ignore;
            ignored[layer2 * 32 + layer1] = ignore;
        }

        public static bool GetIgnoreLayerCollision(int layer1, int layer2)
        {
            if (layer1 < 0 || layer1 > 31 || layer2 < 0 || layer2 > 31) return false;
            return ignored[layer1 * 32 + layer2];
        }

        // ---- queries ----

        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = AllLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            var probe = new PhysicsShape { round = true, a = position, b = position, r = radius };
            probe.ComputeBounds();
            var result = new List<Collider>();
            foreach (var c in Candidates(layerMask, queryTriggerInteraction))
            {
                var s = c.GetWorldShape();
                if (PhysicsShape.BoundsOverlap(ref s, ref probe) && PhysicsShape.Overlap(ref s, ref probe))
                    result.Add(c);
            }
            return result.ToArray();
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, out _, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, 0f, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Ray ray, float radius, out RaycastHit hitInfo, float maxDistance = Mathf.Infinity,
            int layerMask = DefaultRaycastLayers, QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(ray.origin, ray.direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hitInfo,
            float maxDistance = Mathf.Infinity, int layerMask = DefaultRaycastLayers,
            QueryTriggerInteraction queryTriggerInteraction = QueryTriggerInteraction.UseGlobal)
        {
            return Cast(origin, direction, radius, out hitInfo, maxDistance, layerMask, queryTriggerInteraction);
        }

        private static IEnumerable<Collider> Candidates(int layerMask, QueryTriggerInteraction q)
        {
            bool triggers = q == QueryTriggerInteraction.Collide || (q == QueryTriggerInteraction.UseGlobal && queriesHitTriggers);
            foreach (var c in StandIn.Runtime.Live<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                if ((layerMask & (1 << c.gameObject.layer)) == 0) continue;
                if (c.isTrigger && !triggers) continue;
                yield return c;
            }
        }

        // A ray (radius 0) or a swept sphere; casts that start inside a collider do not hit it, as in Unity.
        private static bool Cast(Vector3 origin, Vector3 direction, float radius, out RaycastHit hitInfo,
            float maxDistance, int layerMask, QueryTriggerInteraction q)
        {
            hitInfo = default(RaycastHit);
            float len = direction.magnitude;
            if (len < 1e-12f) return false;
            Vector3 dir = direction / len;
            float best = float.PositiveInfinity;
            Collider bestCollider = null;
            PhysicsShape bestShape = default(PhysicsShape);
            foreach (var c in Candidates(layerMask, q))
            {
                var s = c.GetWorldShape();
                float t = s.CastDistance(origin, dir, radius);
                if (t >= 0f && t <= maxDistance && t < best)
                {
                    best = t; bestCollider = c; bestShape = s;
                }
            }
            if (bestCollider == null) return false;
            Vector3 centre = origin + dir * best;
            Vector3 surface = bestShape.ClosestPoint(centre);
            Vector3 normal = centre - surface;
            normal = normal.sqrMagnitude > 1e-12f ? normal.normalized : -dir;
            hitInfo = new RaycastHit
            {
                point = radius > 0f ? surface : centre,
                normal = normal,
                distance = best,
                collider = bestCollider,
            };
            return true;
        }

        // ---- per-frame step: rigidbodies, then trigger messages ----

        private static readonly Dictionary<long, (Collider a, Collider b)> contacts = new Dictionary<long, (Collider, Collider)>();

        static Physics()
        {
            StandIn.Engine.PhysicsStep += Step;
            StandIn.Engine.Resetting += Reset;
        }

        // Touching this from a Collider/Rigidbody constructor makes sure the static constructor has subscribed.
        internal static void EnsureHooked() { }

        private static void Reset()
        {
            contacts.Clear();
            Array.Clear(ignored, 0, ignored.Length);
            gravity = new Vector3(0f, -9.81f, 0f);
            queriesHitTriggers = true;
        }

        private struct Entry
        {
            public Collider collider;
            public PhysicsShape shape;
            public Rigidbody body;
        }

        private static void Step()
        {
            // As in Unity, no physics step (so no trigger messages) runs while time is stopped (timeScale 0).
            if (Time.deltaTime <= 0f) return;
            // Bodies are integrated once per step by Time.deltaTime, where Unity steps physics by
            // Time.fixedDeltaTime.
            foreach (var rb in StandIn.Runtime.Live<Rigidbody>())
                if (rb.gameObject.activeInHierarchy) rb.Integrate(Time.deltaTime);

            var list = new List<Entry>();
            foreach (var c in StandIn.Runtime.Live<Collider>())
            {
                if (!c.enabled || !c.gameObject.activeInHierarchy) continue;
                list.Add(new Entry { collider = c, shape = c.GetWorldShape(), body = c.attachedRigidbody });
            }

            var now = new Dictionary<long, (Collider a, Collider b)>();
            for (int i = 0; i < list.Count; i++)
            {
                var ei = list[i];
                for (int j = i + 1; j < list.Count; j++)
                {
                    var ej = list[j];
                    // Pairs of two solid colliders are skipped, so this stub neither pushes
                    // colliding objects apart nor sends OnCollisionEnter, OnCollisionStay or
                    // OnCollisionExit, all of which Unity does.
                    if (!ei.collider.isTrigger && !ej.collider.isTrigger) continue;
                    if (ReferenceEquals(ei.collider.gameObject, ej.collider.gameObject)) continue;
                    // Colliders of one body never touch; nor (body or not) a collider and one below it in the hierarchy.
                    if (ei.body != null && ReferenceEquals(ei.body, ej.body)) continue;
                    // With both bodies null the pair still counts when the colliders are
                    // unrelated, so a trigger with no Rigidbody fires against a static collider;
                    // Unity sends trigger messages only when at least one of the two colliders has
                    // a Rigidbody.
                    if (ReferenceEquals(ei.body, ej.body) && Related(ei.collider, ej.collider)) continue;
                    if (GetIgnoreLayerCollision(ei.collider.gameObject.layer, ej.collider.gameObject.layer)) continue;
                    if (!PhysicsShape.BoundsOverlap(ref ei.shape, ref ej.shape)) continue;
                    if (!PhysicsShape.Overlap(ref ei.shape, ref ej.shape)) continue;
                    now[Key(ei.collider, ej.collider)] = Order(ei.collider, ej.collider);
                }
            }

            var previous = new List<KeyValuePair<long, (Collider a, Collider b)>>(contacts);
            foreach (var kv in previous)
            {
                if (now.ContainsKey(kv.Key)) continue;
                contacts.Remove(kv.Key);
                // No exit for a destroyed, disabled or deactivated collider (Unity's behaviour): the pair is forgotten.
                Deliver(kv.Value.a, kv.Value.b, "OnTriggerExit");
            }
            foreach (var kv in now)
            {
                bool stay = contacts.ContainsKey(kv.Key);
                contacts[kv.Key] = kv.Value;
                Deliver(kv.Value.a, kv.Value.b, stay ? "OnTriggerStay" : "OnTriggerEnter");
            }
        }

        private static bool Related(Collider x, Collider y) =>
            x.transform.IsChildOf(y.transform) || y.transform.IsChildOf(x.transform);

        private static bool Usable(Collider c) => c != null && c.enabled && c.gameObject.activeInHierarchy;

        private static void Deliver(Collider a, Collider b, string message)
        {
            if (!Usable(a) || !Usable(b)) return;
            SendTo(a, b, message);
            if (!Usable(a) || !Usable(b)) return;
            SendTo(b, a, message);
        }

        // Unity sends trigger messages to the collider's object and, when different, to its rigidbody's object,
        // disabled MonoBehaviours included.
        private static void SendTo(Collider self, Collider other, string message)
        {
            var go = self.gameObject;
            StandIn.Runtime.SendToObject(go, message, true, other);
            var rb = self.attachedRigidbody;
            if (rb != null && !ReferenceEquals(rb.gameObject, go) && Usable(self) && Usable(other))
                StandIn.Runtime.SendToObject(rb.gameObject, message, true, other);
        }

        private static (Collider, Collider) Order(Collider x, Collider y) => x.physicsId < y.physicsId ? (x, y) : (y, x);

        private static long Key(Collider x, Collider y)
        {
            long lo = Math.Min(x.physicsId, y.physicsId), hi = Math.Max(x.physicsId, y.physicsId);
            return (lo << 32) | hi;
        }
    }

    // A collider in world space: a box (centre, unit axes, half extents) or a "round" shape, the points within
    // r of the segment a-b (a sphere when a == b, a capsule otherwise).
    internal struct PhysicsShape
    {
        public bool round;
        public Vector3 a, b;
        public float r;
        public Vector3 c, ax, ay, az, h;
        public Vector3 min, max;

        public static PhysicsShape Box(Vector3 centre, Quaternion rotation, Vector3 halfExtents)
        {
            var s = new PhysicsShape
            {
                round = false, c = centre, h = halfExtents,
                ax = rotation * Vector3.right, ay = rotation * Vector3.up, az = rotation * Vector3.forward,
            };
            s.ComputeBounds();
            return s;
        }

        public static PhysicsShape Round(Vector3 a, Vector3 b, float r)
        {
            var s = new PhysicsShape { round = true, a = a, b = b, r = r, c = (a + b) * 0.5f };
            s.ComputeBounds();
            return s;
        }

        public void ComputeBounds()
        {
            if (round)
            {
                var e = new Vector3(r, r, r);
                min = new Vector3(Math.Min(a.x, b.x), Math.Min(a.y, b.y), Math.Min(a.z, b.z)) - e;
                max = new Vector3(Math.Max(a.x, b.x), Math.Max(a.y, b.y), Math.Max(a.z, b.z)) + e;
            }
            else
            {
                var e = new Vector3(
                    Math.Abs(ax.x) * h.x + Math.Abs(ay.x) * h.y + Math.Abs(az.x) * h.z,
                    Math.Abs(ax.y) * h.x + Math.Abs(ay.y) * h.y + Math.Abs(az.y) * h.z,
                    Math.Abs(ax.z) * h.x + Math.Abs(ay.z) * h.y + Math.Abs(az.z) * h.z);
                min = c - e;
                max = c + e;
            }
        }

        public Bounds ToBounds() => new Bounds((min + max) * 0.5f, max - min);

        public static bool BoundsOverlap(ref PhysicsShape p, ref PhysicsShape q)
        {
            return p.min.x <= q.max.x && q.min.x <= p.max.x && p.min.y <= q.max.y && q.min.y <= p.max.y
                && p.min.z <= q.max.z && q.min.z <= p.max.z;
        }

        public static bool Overlap(ref PhysicsShape p, ref PhysicsShape q)
        {
            if (p.round && q.round)
                return SegmentSegmentDistance(p.a, p.b, q.a, q.b) < p.r + q.r;
            if (p.round) return q.SegmentDistance(p.a, p.b) < p.r;
            if (q.round) return p.SegmentDistance(q.a, q.b) < q.r;
            return BoxBox(ref p, ref q);
        }

        public Vector3 ClosestPoint(Vector3 p)
        {
            if (round)
            {
                Vector3 s = ClosestOnSegment(a, b, p);
                Vector3 d = p - s;
                float m = d.magnitude;
                return m <= r || m < 1e-9f ? p : s + d * (r / m);
            }
            Vector3 v = p - c;
            return c + ax * Clamp(Vector3.Dot(v, ax), h.x) + ay * Clamp(Vector3.Dot(v, ay), h.y) + az * Clamp(Vector3.Dot(v, az), h.z);
        }

        private static float Clamp(float v, float e) => v < -e ? -e : v > e ? e : v;

        private float PointBoxDistance(Vector3 p)
        {
            return (p - ClosestPoint(p)).magnitude;
        }

        // Distance from a segment to this box: convex in the segment parameter, so a ternary search finds it.
        private float SegmentDistance(Vector3 p, Vector3 q)
        {
            if ((q - p).sqrMagnitude < 1e-12f) return PointBoxDistance(p);
            float lo = 0f, hi = 1f;
            for (int i = 0; i < 40; i++)
            {
                float m1 = lo + (hi - lo) / 3f, m2 = hi - (hi - lo) / 3f;
                if (PointBoxDistance(p + (q - p) * m1) <= PointBoxDistance(p + (q - p) * m2)) hi = m2; else lo = m1;
            }
            return PointBoxDistance(p + (q - p) * ((lo + hi) * 0.5f));
        }

        private static Vector3 ClosestOnSegment(Vector3 a, Vector3 b, Vector3 p)
        {
            Vector3 ab = b - a;
            float l2 = ab.sqrMagnitude;
            if (l2 < 1e-12f) return a;
            float t = Vector3.Dot(p - a, ab) / l2;
            t = t < 0f ? 0f : t > 1f ? 1f : t;
            return a + ab * t;
        }

        private static float SegmentSegmentDistance(Vector3 p1, Vector3 q1, Vector3 p2, Vector3 q2)
        {
            Vector3 d1 = q1 - p1, d2 = q2 - p2, r = p1 - p2;
            float a = Vector3.Dot(d1, d1), e = Vector3.Dot(d2, d2), f = Vector3.Dot(d2, r);
            float s, t;
            const float eps = 1e-12f;
            if (a <= eps && e <= eps) return (p1 - p2).magnitude;
            if (a <= eps) { s = 0f; t = Clamp01(f / e); }
            else
            {
                float c = Vector3.Dot(d1, r);
                if (e <= eps) { t = 0f; s = Clamp01(-c / a); }
                else
                {
                    float b = Vector3.Dot(d1, d2), denom = a * e - b * b;
                    s = denom > eps ? Clamp01((b * f - c * e) / denom) : 0f;
                    t = (b * s + f) / e;
                    if (t < 0f) { t = 0f; s = Clamp01(-c / a); }
                    else if (t > 1f) { t = 1f; s = Clamp01((b - c) / a); }
                }
            }
            return ((p1 + d1 * s) - (p2 + d2 * t)).magnitude;
        }

        private static float Clamp01(float v) => v < 0f ? 0f : v > 1f ? 1f : v;

        // Separating-axis test for two oriented boxes.
        private static bool BoxBox(ref PhysicsShape p, ref PhysicsShape q)
        {
            Vector3[] A = { p.ax, p.ay, p.az }, B = { q.ax, q.ay, q.az };
            float[] ea = { p.h.x, p.h.y, p.h.z }, eb = { q.h.x, q.h.y, q.h.z };
            Vector3 T = q.c - p.c;
            var axes = new List<Vector3>(15);
            axes.AddRange(A);
            axes.AddRange(B);
            for (int i = 0; i < 3; i++)
                for (int j = 0; j < 3; j++)
                {
                    Vector3 x = Vector3.Cross(A[i], B[j]);
                    if (x.sqrMagnitude > 1e-10f) axes.Add(x.normalized);
                }
            foreach (var L in axes)
            {
                float ra = 0f, rb = 0f;
                for (int k = 0; k < 3; k++)
                {
                    ra += ea[k] * Math.Abs(Vector3.Dot(A[k], L));
                    rb += eb[k] * Math.Abs(Vector3.Dot(B[k], L));
                }
                if (Math.Abs(Vector3.Dot(T, L)) >= ra + rb) return false;
            }
            return true;
        }

        // Distance along dir (unit) at which a sphere of the given radius (0 for a ray) starting at o first touches
        // this shape; -1 when it does not, or when it starts touching.
        public float CastDistance(Vector3 o, Vector3 dir, float radius)
        {
            if (round)
            {
                float R = r + radius;
                if ((o - ClosestOnSegment(a, b, o)).magnitude < R) return -1f;
                return RayCapsule(o, dir, a, b, R);
            }
            // Box grown by the radius (square corners: a slight over-estimate for sphere casts).
            Vector3 v = o - c;
            Vector3[] axes = { ax, ay, az };
            float[] e = { h.x + radius, h.y + radius, h.z + radius };
            float tmin = float.NegativeInfinity, tmax = float.PositiveInfinity;
            bool inside = true;
            for (int i = 0; i < 3; i++)
            {
                float po = Vector3.Dot(v, axes[i]), d = Vector3.Dot(dir, axes[i]);
                if (po <= -e[i] || po >= e[i]) inside = false;
                if (Math.Abs(d) < 1e-12f)
                {
                    if (po < -e[i] || po > e[i]) return -1f;
                    continue;
                }
                float t1 = (-e[i] - po) / d, t2 = (e[i] - po) / d;
                if (t1 > t2) { float tmp = t1; t1 = t2; t2 = tmp; }
                if (t1 > tmin) tmin = t1;
                if (t2 < tmax) tmax = t2;
                if (tmin > tmax) return -1f;
            }
            if (inside || tmax < 0f || tmin < 0f) return -1f;
            return tmin;
        }

        private static float RaySphere(Vector3 o, Vector3 d, Vector3 centre, float R)
        {
            Vector3 oc = o - centre;
            float b = Vector3.Dot(oc, d), cc = Vector3.Dot(oc, oc) - R * R;
            float disc = b * b - cc;
            if (disc < 0f) return -1f;
            float t = -b - (float)Math.Sqrt(disc);
            return t >= 0f ? t : -1f;
        }

        private static float RayCapsule(Vector3 o, Vector3 d, Vector3 pa, Vector3 pb, float R)
        {
            Vector3 ba = pb - pa, oa = o - pa;
            float baba = Vector3.Dot(ba, ba);
            if (baba < 1e-12f) return RaySphere(o, d, pa, R);
            float bard = Vector3.Dot(ba, d), baoa = Vector3.Dot(ba, oa), rdoa = Vector3.Dot(d, oa), oaoa = Vector3.Dot(oa, oa);
            float qa = baba - bard * bard;
            if (qa > 1e-9f * baba)
            {
                float qb = baba * rdoa - baoa * bard;
                float qc = baba * oaoa - baoa * baoa - R * R * baba;
                float hh = qb * qb - qa * qc;
                if (hh < 0f) return -1f;
                float t = (-qb - (float)Math.Sqrt(hh)) / qa;
                float y = baoa + t * bard;
                if (y > 0f && y < baba) return t >= 0f ? t : -1f;
            }
            float t1 = RaySphere(o, d, pa, R), t2 = RaySphere(o, d, pb, R);
            if (t1 < 0f) return t2;
            if (t2 < 0f) return t1;
            return Math.Min(t1, t2);
        }
    }
}
