// Stand-in for Unity's UnityEngine.Rigidbody and ForceMode: a simple integrator moving a non-kinematic body's
// transform by its velocity and angular velocity (with gravity and drag) each frame, before trigger detection.
using System;

namespace UnityEngine
{
    public enum ForceMode { Force = 0, Acceleration = 5, Impulse = 1, VelocityChange = 2 }

    public class Rigidbody : Component
    {
        [SerializeField] private Vector3 m_Velocity = Vector3.zero;
        [SerializeField] private Vector3 m_AngularVelocity = Vector3.zero;
        [SerializeField] private float m_Mass = 1f;
        [SerializeField] private float m_Drag;
        [SerializeField] private float m_AngularDrag = 0.05f;
        [SerializeField] private bool m_UseGravity = true;
        [SerializeField] private bool m_IsKinematic;
        [SerializeField] private float m_MaxAngularVelocity = 7f;

        private Rigidbody()
        {
            Physics.EnsureHooked();
        }

        public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
        public float mass { get { return m_Mass; } set { m_Mass = Math.Max(1e-7f, value); } }
        public float drag { get { return m_Drag; } set { m_Drag = value; } }
        public float angularDrag { get { return m_AngularDrag; } set { m_AngularDrag = value; } }
        public bool useGravity { get { return m_UseGravity; } set { m_UseGravity = value; } }
        public bool isKinematic { get { return m_IsKinematic; } set { m_IsKinematic = value; } }
        public float maxAngularVelocity { get { return m_MaxAngularVelocity; } set { m_MaxAngularVelocity = value; } }

        public Vector3 angularVelocity
        {
            get { return m_AngularVelocity; }
            set { m_AngularVelocity = ClampAngular(value); }
        }

        public void AddForce(Vector3 force, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            m_Velocity += Change(force, mode);
        }

        // Unit inertia: torque acts on angular velocity as a force does on velocity.
        public void AddTorque(Vector3 torque, ForceMode mode = ForceMode.Force)
        {
            if (m_IsKinematic) return;
            angularVelocity = m_AngularVelocity + Change(torque, mode);
        }

        /// <summary>
        /// Force and Acceleration change the velocity at once, scaled by Time.deltaTime, whereas
        /// Unity applies them during the next physics step over Time.fixedDeltaTime.
        /// </summary>
        private Vector3 Change(Vector3 v, ForceMode mode)
        {
            float dt = Time.deltaTime;
            switch (mode)
            {
                case ForceMode.Force: return v * (dt / m_Mass);
                case ForceMode.Acceleration: return v * dt;
                case ForceMode.Impulse: return v / m_Mass;
                default: return v;
            }
        }

        private Vector3 ClampAngular(Vector3 w)
        {
            float m = w.magnitude;
            return m > m_MaxAngularVelocity && m > 0f ? w * (m_MaxAngularVelocity / m) : w;
        }

        internal void Integrate(float dt)
        {
            if (m_IsKinematic || dt <= 0f) return;
            if (m_UseGravity) m_Velocity += Physics.gravity * dt;
            if (m_Drag > 0f) m_Velocity *= 1f / (1f + m_Drag * dt);
            if (m_AngularDrag > 0f) m_AngularVelocity *= 1f / (1f + m_AngularDrag * dt);
            transform.position += m_Velocity * dt;
            float w = m_AngularVelocity.magnitude;
            if (w > 1e-7f)
                transform.rotation = Quaternion.AngleAxis(w * dt * Mathf.Rad2Deg, m_AngularVelocity / w) * transform.rotation;
        }
    }
}
