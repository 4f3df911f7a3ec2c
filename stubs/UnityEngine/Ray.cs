// Stand-in for Unity's UnityEngine.Ray (the engine is not on these machines).
using System.Globalization;

namespace UnityEngine
{
    public struct Ray
    {
        private Vector3 m_Origin;
        private Vector3 m_Direction;

        public Ray(Vector3 origin, Vector3 direction) { m_Origin = origin; m_Direction = direction.normalized; }

        public Vector3 origin { get => m_Origin; set => m_Origin = value; }
        public Vector3 direction { get => m_Direction; set => m_Direction = value.normalized; }

        public Vector3 GetPoint(float distance) => m_Origin + m_Direction * distance;

        public override bool Equals(object other) => other is Ray r && r.m_Origin.Equals(m_Origin) && r.m_Direction.Equals(m_Direction);
        public override int GetHashCode() => m_Origin.GetHashCode() ^ (m_Direction.GetHashCode() << 2);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "Origin: {0}, Dir: {1}", m_Origin, m_Direction);
    }
}
