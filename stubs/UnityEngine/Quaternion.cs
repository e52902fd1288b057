// Stand-in for the Unity engine, written for this game's calls: Unity's Quaternion.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Quaternion
    {
        public const float kEpsilon = 0.000001F;

        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }

        public static Quaternion identity { get { return new Quaternion(0F, 0F, 0F, 1F); } }

        /// <summary>
        /// Degrees, each in about 0..360 (a value just under 0 stays negative, like Unity); read back
        /// in Unity's order: z, then x, then y.
        /// </summary>
        public Vector3 eulerAngles
        {
            // In this stub eulerAngles can only be read. Unity's eulerAngles can also be set.
            get { return MakePositive(ToEulerRad(this) * Mathf.Rad2Deg); }
        }

        /// <summary>Rotates z degrees around z, then x around x, then y around y.</summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            return FromEulerRad(new Vector3(x, y, z) * Mathf.Deg2Rad);
        }

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            float mag = axis.magnitude;
            if (mag > 0.000001F)
            {
                float halfAngle = angle * Mathf.Deg2Rad * 0.5F;
                float s = (float)Math.Sin(halfAngle);
                return new Quaternion(axis.x / mag * s, axis.y / mag * s, axis.z / mag * s, (float)Math.Cos(halfAngle));
            }
            return identity;
        }

        public static Quaternion LookRotation(Vector3 forward)
        {
            return LookRotation(forward, Vector3.up);
        }

        public static Quaternion LookRotation(Vector3 forward, Vector3 upwards)
        {
            Vector3 z = forward;
            float mag = z.magnitude;
            if (mag < Vector3.kEpsilon)
                return identity;
            z = z / mag;
            Vector3 x = Vector3.Cross(upwards, z);
            mag = x.magnitude;
            if (mag < Vector3.kEpsilon)
                // forward is parallel to upwards: the shortest turn from +z onto forward.
                return FromToForward(z);
            x = x / mag;
            Vector3 y = Vector3.Cross(z, x);
            return FromBasis(x, y, z);
        }

        /// <summary>The inverse of a unit rotation (its conjugate).</summary>
        public static Quaternion Inverse(Quaternion rotation)
        {
            return new Quaternion(-rotation.x, -rotation.y, -rotation.z, rotation.w);
        }

        /// <summary>t is clamped to 0..1; takes the shorter way round.</summary>
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t)
        {
            t = Mathf.Clamp01(t);
            float dot = Dot(a, b);
            Quaternion tmp;
            if (dot < 0.0F)
            {
                dot = -dot;
                tmp = new Quaternion(-b.x, -b.y, -b.z, -b.w);
            }
            else
                tmp = b;

            if (dot < 0.95F)
            {
                float angle = (float)Math.Acos(dot);
                float sinadiv = 1.0F / (float)Math.Sin(angle);
                float sinat = (float)Math.Sin(angle * t);
                float sinaomt = (float)Math.Sin(angle * (1.0F - t));
                return new Quaternion(
                    (a.x * sinaomt + tmp.x * sinat) * sinadiv,
                    (a.y * sinaomt + tmp.y * sinat) * sinadiv,
                    (a.z * sinaomt + tmp.z * sinat) * sinadiv,
                    (a.w * sinaomt + tmp.w * sinat) * sinadiv);
            }
            return LerpUnclamped(a, tmp, t);
        }

        /// <summary>t is clamped to 0..1; normalized, takes the shorter way round.</summary>
        public static Quaternion Lerp(Quaternion a, Quaternion b, float t)
        {
            return LerpUnclamped(a, b, Mathf.Clamp01(t));
        }

        private static Quaternion LerpUnclamped(Quaternion a, Quaternion b, float t)
        {
            Quaternion tmp;
            if (Dot(a, b) < 0.0F)
                tmp = new Quaternion(a.x + t * (-b.x - a.x), a.y + t * (-b.y - a.y), a.z + t * (-b.z - a.z), a.w + t * (-b.w - a.w));
            else
                tmp = new Quaternion(a.x + t * (b.x - a.x), a.y + t * (b.y - a.y), a.z + t * (b.z - a.z), a.w + t * (b.w - a.w));
            return Normalize(tmp);
        }

        private static float Dot(Quaternion a, Quaternion b)
        {
            return a.x * b.x + a.y * b.y + a.z * b.z + a.w * b.w;
        }

        private static Quaternion Normalize(Quaternion q)
        {
            float mag = (float)Math.Sqrt(Dot(q, q));
            if (mag < Mathf.Epsilon)
                return identity;
            return new Quaternion(q.x / mag, q.y / mag, q.z / mag, q.w / mag);
        }

        private static Quaternion FromEulerRad(Vector3 euler)
        {
            float cX = (float)Math.Cos(euler.x / 2.0F), sX = (float)Math.Sin(euler.x / 2.0F);
            float cY = (float)Math.Cos(euler.y / 2.0F), sY = (float)Math.Sin(euler.y / 2.0F);
            float cZ = (float)Math.Cos(euler.z / 2.0F), sZ = (float)Math.Sin(euler.z / 2.0F);

            // qY * qX * qZ written out.
            return new Quaternion(
                sX * cY * cZ + cX * sY * sZ,
                cX * sY * cZ - sX * cY * sZ,
                cX * cY * sZ - sX * sY * cZ,
                cX * cY * cZ + sX * sY * sZ);
        }

        /// <summary>Rotation matrix element (row, col) of a unit quaternion.</summary>
        internal static float[,] ToMatrix(Quaternion q)
        {
            float x = q.x * 2.0F, y = q.y * 2.0F, z = q.z * 2.0F;
            float xx = q.x * x, yy = q.y * y, zz = q.z * z;
            float xy = q.x * y, xz = q.x * z, yz = q.y * z;
            float wx = q.w * x, wy = q.w * y, wz = q.w * z;

            return new float[3, 3] {
                { 1.0F - (yy + zz), xy - wz, xz + wy },
                { xy + wz, 1.0F - (xx + zz), yz - wx },
                { xz - wy, yz + wx, 1.0F - (xx + yy) } };
        }

        private static Vector3 ToEulerRad(Quaternion q)
        {
            float[,] m = ToMatrix(q);
            Vector3 v;
            if (m[1, 2] < 0.999F)
            {
                if (m[1, 2] > -0.999F)
                {
                    v.x = (float)Math.Asin(-m[1, 2]);
                    v.y = (float)Math.Atan2(m[0, 2], m[2, 2]);
                    v.z = (float)Math.Atan2(m[1, 0], m[1, 1]);
                }
                else
                {
                    // Looking straight down: only y - z is fixed, z is set to 0.
                    v.x = Mathf.PI * 0.5F;
                    v.y = (float)Math.Atan2(m[0, 1], m[0, 0]);
                    v.z = 0.0F;
                }
            }
            else
            {
                // Looking straight up: only y + z is fixed, z is set to 0.
                v.x = -Mathf.PI * 0.5F;
                v.y = (float)Math.Atan2(-m[0, 1], m[0, 0]);
                v.z = 0.0F;
            }
            return v;
        }

        private static Vector3 MakePositive(Vector3 euler)
        {
            float negativeFlip = -0.0001f * Mathf.Rad2Deg;
            float positiveFlip = 360.0f + negativeFlip;

            if (euler.x < negativeFlip)
                euler.x += 360.0f;
            else if (euler.x > positiveFlip)
                euler.x -= 360.0f;

            if (euler.y < negativeFlip)
                euler.y += 360.0f;
            else if (euler.y > positiveFlip)
                euler.y -= 360.0f;

            if (euler.z < negativeFlip)
                euler.z += 360.0f;
            else if (euler.z > positiveFlip)
                euler.z -= 360.0f;

            return euler;
        }

        /// <summary>The rotation whose matrix has the columns x, y, z (an orthonormal basis).</summary>
        private static Quaternion FromBasis(Vector3 x, Vector3 y, Vector3 z)
        {
            float[,] m = new float[3, 3] {
                { x.x, y.x, z.x },
                { x.y, y.y, z.y },
                { x.z, y.z, z.z } };
            float[] q = new float[4];
            float trace = m[0, 0] + m[1, 1] + m[2, 2];
            if (trace > 0.0f)
            {
                float root = (float)Math.Sqrt(trace + 1.0f);
                q[3] = 0.5f * root;
                root = 0.5f / root;
                q[0] = (m[2, 1] - m[1, 2]) * root;
                q[1] = (m[0, 2] - m[2, 0]) * root;
                q[2] = (m[1, 0] - m[0, 1]) * root;
            }
            else
            {
                int[] next = { 1, 2, 0 };
                int i = 0;
                if (m[1, 1] > m[0, 0])
                    i = 1;
                if (m[2, 2] > m[i, i])
                    i = 2;
                int j = next[i];
                int k = next[j];

                float root = (float)Math.Sqrt(m[i, i] - m[j, j] - m[k, k] + 1.0f);
                q[i] = 0.5f * root;
                root = 0.5f / root;
                q[3] = (m[k, j] - m[j, k]) * root;
                q[j] = (m[j, i] + m[i, j]) * root;
                q[k] = (m[k, i] + m[i, k]) * root;
            }
            return Normalize(new Quaternion(q[0], q[1], q[2], q[3]));
        }

        /// <summary>The shortest rotation turning +z onto the unit vector to.</summary>
        private static Quaternion FromToForward(Vector3 to)
        {
            Vector3 from = Vector3.forward;
            float dot = Vector3.Dot(from, to);
            if (dot < -0.999999F)
                return new Quaternion(0F, 1F, 0F, 0F);
            Vector3 axis = Vector3.Cross(from, to);
            float angle = (float)Math.Acos(Mathf.Clamp(dot, -1F, 1F)) * Mathf.Rad2Deg;
            return AngleAxis(angle, axis);
        }

        public static Quaternion operator *(Quaternion lhs, Quaternion rhs)
        {
            return new Quaternion(
                lhs.w * rhs.x + lhs.x * rhs.w + lhs.y * rhs.z - lhs.z * rhs.y,
                lhs.w * rhs.y + lhs.y * rhs.w + lhs.z * rhs.x - lhs.x * rhs.z,
                lhs.w * rhs.z + lhs.z * rhs.w + lhs.x * rhs.y - lhs.y * rhs.x,
                lhs.w * rhs.w - lhs.x * rhs.x - lhs.y * rhs.y - lhs.z * rhs.z);
        }

        public static Vector3 operator *(Quaternion rotation, Vector3 point)
        {
            float x = rotation.x * 2F;
            float y = rotation.y * 2F;
            float z = rotation.z * 2F;
            float xx = rotation.x * x;
            float yy = rotation.y * y;
            float zz = rotation.z * z;
            float xy = rotation.x * y;
            float xz = rotation.x * z;
            float yz = rotation.y * z;
            float wx = rotation.w * x;
            float wy = rotation.w * y;
            float wz = rotation.w * z;

            Vector3 res;
            res.x = (1F - (yy + zz)) * point.x + (xy - wz) * point.y + (xz + wy) * point.z;
            res.y = (xy + wz) * point.x + (1F - (xx + zz)) * point.y + (yz - wx) * point.z;
            res.z = (xz - wy) * point.x + (yz + wx) * point.y + (1F - (xx + yy)) * point.z;
            return res;
        }

        /// <summary>Approximate, like Unity: true when the dot product exceeds 1 - 1e-6.</summary>
        public static bool operator ==(Quaternion lhs, Quaternion rhs)
        {
            return Dot(lhs, rhs) > 1.0f - kEpsilon;
        }

        public static bool operator !=(Quaternion lhs, Quaternion rhs)
        {
            return !(lhs == rhs);
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture.NumberFormat, "({0:F1}, {1:F1}, {2:F1}, {3:F1})", x, y, z, w);
        }
    }
}
