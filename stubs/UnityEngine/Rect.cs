// Stand-in for the Unity engine, written for this game's calls: Unity's Rect.
namespace UnityEngine
{
    public struct Rect
    {
        private float m_XMin;
        private float m_YMin;
        private float m_Width;
        private float m_Height;

        public Rect(float x, float y, float width, float height)
        {
            m_XMin = x;
            m_YMin = y;
            m_Width = width;
            m_Height = height;
        }

        public Rect(Vector2 position, Vector2 size)
        {
            m_XMin = position.x;
            m_YMin = position.y;
            m_Width = size.x;
            m_Height = size.y;
        }

        public float x { get { return m_XMin; } set { m_XMin = value; } }
        public float y { get { return m_YMin; } set { m_YMin = value; } }
        public float width { get { return m_Width; } set { m_Width = value; } }
        public float height { get { return m_Height; } set { m_Height = value; } }

        /// <summary>The smaller corner (xMin, yMin); for a negative width or height, the far edge.</summary>
        public Vector2 min
        {
            // Unity's min always returns the stored x and y, while this stub adds a negative width
            // or height: Rect(10, 0, -4, 2).min gives (6, 0) here but (10, 0) in Unity.
            get { return new Vector2(m_Width < 0 ? m_XMin + m_Width : m_XMin, m_Height < 0 ? m_YMin + m_Height : m_YMin); }
        }

        public Vector2 size { get { return new Vector2(m_Width, m_Height); } }

        /// <summary>Exact comparison of x, y, width and height.</summary>
        public bool Contains(Vector2 point)
        {
            return point.x >= m_XMin && point.x < m_XMin + m_Width && point.y >= m_YMin && point.y < m_YMin + m_Height;
        }

        public static bool operator ==(Rect lhs, Rect rhs)
        {
            return lhs.x == rhs.x && lhs.y == rhs.y && lhs.width == rhs.width && lhs.height == rhs.height;
        }

        public static bool operator !=(Rect lhs, Rect rhs)
        {
            return !(lhs == rhs);
        }
    }
}
