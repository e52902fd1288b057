using UnityEngine;

public partial class GeometryDecal
{
    /// <summary>
    /// Tests segments a1-a2 and b1-b2 for a crossing in the XZ plane, ends included; parallel
    /// segments never cross. The point's y is taken along a1-a2 at the crossing.
    /// </summary>
    private static bool LineIntersectionIgnoreY(Vector3 a1, Vector3 a2, Vector3 b1, Vector3 b2, out Vector3 point)
    {
        float ax = a2.x - a1.x; float az = a2.z - a1.z;
        float bx = b2.x - b1.x; float bz = b2.z - b1.z;
        float denominator = ax * bz - az * bx;

        point = Vector3.zero;
        if (denominator == 0f)
            return false;

        float abx = b1.x - a1.x; float abz = b1.z - a1.z;
        float t = (abx * bz - abz * bx) / denominator;
        float u = (abx * az - abz * ax) / denominator;
        if (t < 0f || t > 1f || u < 0f || u > 1f)
            return false;

        point = a1 + (a2 - a1) * t;
        return true;
    }
}
