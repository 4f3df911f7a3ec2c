// Stand-in for Unity's UnityEngine.Collider, SphereCollider, BoxCollider and CapsuleCollider: shapes placed by the
// transform and scaled by its lossyScale; StandIn's Physics step turns their overlaps into trigger messages.
using System;

namespace UnityEngine
{
    public class Collider : Component
    {
        private static int lastPhysicsId;
        internal readonly int physicsId = ++lastPhysicsId;

        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private bool m_IsTrigger;

        protected Collider()
        {
            Physics.EnsureHooked();
        }

        public bool enabled
        {
            get { return m_Enabled; }
            set { m_Enabled = value; }
        }

        public bool isTrigger
        {
            get { return m_IsTrigger; }
            set { m_IsTrigger = value; }
        }

        public Rigidbody attachedRigidbody
        {
            get { return gameObject != null ? gameObject.GetComponentInParent<Rigidbody>() : null; }
        }

        /// <summary>
        /// Unity's Collider.bounds is an empty box while the collider is disabled or its object is
        /// inactive, but this stub builds the box from GetWorldShape whatever enabled is set to.
        /// </summary>
        public Bounds bounds
        {
            get { return GetWorldShape().ToBounds(); }
        }

        public Vector3 ClosestPoint(Vector3 position)
        {
            return GetWorldShape().ClosestPoint(position);
        }

        // A bare Collider (never made by Unity itself) is a point at its transform.
        internal virtual PhysicsShape GetWorldShape()
        {
            Vector3 p = transform.position;
            return PhysicsShape.Round(p, p, 0f);
        }

        internal static Vector3 AbsScale(Transform t)
        {
            Vector3 s = t.lossyScale;
            return new Vector3(Math.Abs(s.x), Math.Abs(s.y), Math.Abs(s.z));
        }
    }

    public class SphereCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }

        internal override PhysicsShape GetWorldShape()
        {
            Vector3 s = AbsScale(transform);
            Vector3 c = transform.TransformPoint(m_Center);
            return PhysicsShape.Round(c, c, Math.Abs(m_Radius) * Math.Max(s.x, Math.Max(s.y, s.z)));
        }
    }

    public class BoxCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private Vector3 m_Size = Vector3.one;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Size; } set { m_Size = value; } }

        internal override PhysicsShape GetWorldShape()
        {
            Vector3 s = AbsScale(transform);
            var half = new Vector3(Math.Abs(m_Size.x) * s.x, Math.Abs(m_Size.y) * s.y, Math.Abs(m_Size.z) * s.z) * 0.5f;
            return PhysicsShape.Box(transform.TransformPoint(m_Center), transform.rotation, half);
        }
    }

    public class CapsuleCollider : Collider
    {
        [SerializeField] private Vector3 m_Center = Vector3.zero;
        [SerializeField] private float m_Radius = 0.5f;
        [SerializeField] private float m_Height = 2f;
        [SerializeField] private int m_Direction = 1;

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public float radius { get { return m_Radius; } set { m_Radius = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }
        /// <summary>0 = X, 1 = Y, 2 = Z axis.</summary>
        public int direction { get { return m_Direction; } set { m_Direction = value; } }

        internal override PhysicsShape GetWorldShape()
        {
            Vector3 s = AbsScale(transform);
            Vector3 axis;
            float along, across;
            switch (m_Direction)
            {
                case 0: axis = Vector3.right; along = s.x; across = Math.Max(s.y, s.z); break;
                case 2: axis = Vector3.forward; along = s.z; across = Math.Max(s.x, s.y); break;
                default: axis = Vector3.up; along = s.y; across = Math.Max(s.x, s.z); break;
            }
            float r = Math.Abs(m_Radius) * across;
            float halfSegment = Math.Max(0f, Math.Abs(m_Height) * along * 0.5f - r);
            Vector3 c = transform.TransformPoint(m_Center);
            Vector3 d = transform.rotation * axis * halfSegment;
            return PhysicsShape.Round(c - d, c + d, r);
        }
    }
}
