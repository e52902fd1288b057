// Stand-in for the Unity engine, written for this game's calls: Unity's Bounds.
using System;

namespace UnityEngine
{
    /// <summary>An axis-aligned box kept as centre and extents (half the size).</summary>
    public struct Bounds
    {
        private Vector3 m_Center;
        private Vector3 m_Extents;

        public Bounds(Vector3 center, Vector3 size)
        {
            m_Center = center;
            m_Extents = size * 0.5F;
        }

        /// <summary>The box around this box's eight corners carried through a matrix.</summary>
        internal Bounds transformed(Matrix4x4 matrix)
        {
            Bounds b = new Bounds(matrix.MultiplyPoint3x4(m_Center), Vector3.zero);
            for (int i = 0; i < 8; i++) {
                Vector3 corner = m_Center + Vector3.Scale(m_Extents, new Vector3((i & 1) == 0 ? -1 : 1, (i & 2) == 0 ? -1 : 1, (i & 4) == 0 ? -1 : 1));
                b.Encapsulate(matrix.MultiplyPoint3x4(corner));
            }
            return b;
        }

        public Vector3 center { get { return m_Center; } set { m_Center = value; } }
        public Vector3 size { get { return m_Extents * 2.0F; } set { m_Extents = value * 0.5F; } }
        public Vector3 extents { get { return m_Extents; } set { m_Extents = value; } }
        public Vector3 min { get { return center - extents; } }
        public Vector3 max { get { return center + extents; } }

        private void SetMinMax(Vector3 min, Vector3 max)
        {
            extents = (max - min) * 0.5F;
            center = min + extents;
        }

        /// <summary>Grows the box to hold the point.</summary>
        public void Encapsulate(Vector3 point)
        {
            Vector3 lo = min, hi = max;
            SetMinMax(
                new Vector3(Math.Min(lo.x, point.x), Math.Min(lo.y, point.y), Math.Min(lo.z, point.z)),
                new Vector3(Math.Max(hi.x, point.x), Math.Max(hi.y, point.y), Math.Max(hi.z, point.z)));
        }

        /// <summary>Grows the box to hold the other box.</summary>
        public void Encapsulate(Bounds bounds)
        {
            Encapsulate(bounds.center - bounds.extents);
            Encapsulate(bounds.center + bounds.extents);
        }

        /// <summary>True when the boxes overlap or touch.</summary>
        public bool Intersects(Bounds bounds)
        {
            return (min.x <= bounds.max.x) && (max.x >= bounds.min.x) &&
                (min.y <= bounds.max.y) && (max.y >= bounds.min.y) &&
                (min.z <= bounds.max.z) && (max.z >= bounds.min.z);
        }

        /// <summary>True when the point is inside or on the surface.</summary>
        public bool Contains(Vector3 point)
        {
            if (point.x < m_Center.x - m_Extents.x) return false;
            if (point.x > m_Center.x + m_Extents.x) return false;
            if (point.y < m_Center.y - m_Extents.y) return false;
            if (point.y > m_Center.y + m_Extents.y) return false;
            if (point.z < m_Center.z - m_Extents.z) return false;
            if (point.z > m_Center.z + m_Extents.z) return false;
            return true;
        }
    }
}
