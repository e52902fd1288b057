// Stand-in for the Unity engine, written for this game's calls: Unity's Color.
using System.Globalization;

namespace UnityEngine
{
    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) { this.r = r; this.g = g; this.b = b; this.a = a; }

        public static Color white { get { return new Color(1F, 1F, 1F, 1F); } }
        public static Color red { get { return new Color(1F, 0F, 0F, 1F); } }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture.NumberFormat, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }
}
