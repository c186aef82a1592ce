// Stand-in for the Unity engine's value types and maths (UnityEngine): vectors, rotations, colours,
// rectangles, Mathf and Random.
using System;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float iX, float iY)
        {
            x = iX;
            y = iY;
        }

        public static Vector2 operator +(Vector2 a, Vector2 b) { return new Vector2(a.x + b.x, a.y + b.y); }

        public static Vector2 Lerp(Vector2 a, Vector2 b, float t)
        {
            t = Mathf.Clamp01(t);
            return new Vector2(a.x + (b.x - a.x) * t, a.y + (b.y - a.y) * t);
        }

        public static implicit operator Vector2(Vector3 v) { return new Vector2(v.x, v.y); }
        public static implicit operator Vector3(Vector2 v) { return new Vector3(v.x, v.y, 0f); }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float iX, float iY, float iZ)
        {
            x = iX;
            y = iY;
            z = iZ;
        }

        public static Vector3 zero { get { return new Vector3(0f, 0f, 0f); } }
        public float sqrMagnitude { get { return x * x + y * y + z * z; } }
        public float magnitude { get { return Mathf.Sqrt(sqrMagnitude); } }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }

        public static Vector3 Scale(Vector3 a, Vector3 b) { return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z); }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Cross(Vector3 a, Vector3 b) { return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x); }
        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            return t == 1f ? b : a + (b - a) * t;
        }

        /// <summary>
        /// Turns the direction from a's to b's and moves the length from a's to b's.
        /// </summary>
        public static Vector3 Slerp(Vector3 a, Vector3 b, float t)
        {
            t = Mathf.Clamp01(t);
            float lengthA = a.magnitude, lengthB = b.magnitude;
            if (lengthA == 0f || lengthB == 0f)
            {
                return Lerp(a, b, t);
            }
            Vector3 from = a / lengthA, to = b / lengthB;
            float dot = Math.Clamp(Dot(from, to), -1f, 1f);
            Vector3 side = to - from * dot;
            if (t == 1f || side.magnitude < 1e-6f)
            {
                return Lerp(a, b, t);
            }
            float angle = (float)Math.Acos(dot) * t;
            return (from * Mathf.Cos(angle) + side / side.magnitude * Mathf.Sin(angle)) * (lengthA + (lengthB - lengthA) * t);
        }

        public override string ToString()
        {
            return string.Format("({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Quaternion
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Quaternion(float iX, float iY, float iZ, float iW)
        {
            x = iX;
            y = iY;
            z = iZ;
            w = iW;
        }

        public static Quaternion identity { get { return new Quaternion(0f, 0f, 0f, 1f); } }

        /// <summary>
        /// Turns about z, then x, then y, in degrees.
        /// </summary>
        public static Quaternion Euler(float iX, float iY, float iZ)
        {
            float hx = iX * Mathf.Deg2Rad / 2f, hy = iY * Mathf.Deg2Rad / 2f, hz = iZ * Mathf.Deg2Rad / 2f;
            var qx = new Quaternion(Mathf.Sin(hx), 0f, 0f, Mathf.Cos(hx));
            var qy = new Quaternion(0f, Mathf.Sin(hy), 0f, Mathf.Cos(hy));
            var qz = new Quaternion(0f, 0f, Mathf.Sin(hz), Mathf.Cos(hz));
            return qy * qx * qz;
        }

        public Vector3 eulerAngles
        {
            get
            {
                float m12 = 2f * (y * z - w * x), m02 = 2f * (x * z + w * y), m22 = 1f - 2f * (x * x + y * y);
                float m10 = 2f * (x * y + w * z), m11 = 1f - 2f * (x * x + z * z);
                float ex = (float)Math.Asin(Math.Clamp(-m12, -1f, 1f)), ey = (float)Math.Atan2(m02, m22), ez = (float)Math.Atan2(m10, m11);
                return new Vector3(degrees(ex), degrees(ey), degrees(ez));
            }
        }

        private static float degrees(float iRadians)
        {
            float angle = iRadians / Mathf.Deg2Rad % 360f;
            return angle < 0f ? angle + 360f : angle;
        }

        public static Quaternion Inverse(Quaternion q) { return new Quaternion(-q.x, -q.y, -q.z, q.w); }

        public static Quaternion operator *(Quaternion a, Quaternion b)
        {
            return new Quaternion(
                a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
                a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
                a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
                a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);
        }

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var axis = new Vector3(q.x, q.y, q.z);
            Vector3 t = Vector3.Cross(axis, v) * 2f;
            return v + t * q.w + Vector3.Cross(axis, t);
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float iR, float iG, float iB, float iA = 1f)
        {
            r = iR;
            g = iG;
            b = iB;
            a = iA;
        }

        public static Color white { get { return new Color(1f, 1f, 1f); } }
    }

    public struct Rect
    {
        public float x;
        public float y;
        public float width;
        public float height;

        public Rect(float iX, float iY, float iWidth, float iHeight)
        {
            x = iX;
            y = iY;
            width = iWidth;
            height = iHeight;
        }

        public Vector2 position { get { return new Vector2(x, y); } }
        public Vector2 size { get { return new Vector2(width, height); } }
    }

    public static class Mathf
    {
        public const float Deg2Rad = (float)(Math.PI / 180.0);

        public static int Min(int a, int b) { return Math.Min(a, b); }
        public static int Max(int a, int b) { return Math.Max(a, b); }
        public static float Max(float a, float b) { return Math.Max(a, b); }
        public static float Abs(float f) { return Math.Abs(f); }
        public static float Sqrt(float f) { return (float)Math.Sqrt(f); }
        public static float Sin(float f) { return (float)Math.Sin(f); }
        public static float Cos(float f) { return (float)Math.Cos(f); }
        public static int CeilToInt(float f) { return (int)Math.Ceiling(f); }
        public static float Clamp01(float f) { return Math.Clamp(f, 0f, 1f); }
    }

    public static class Random
    {
        private static System.Random sRandom = new System.Random();

        /// <summary>
        /// From min up to, not including, max.
        /// </summary>
        public static int Range(int iMin, int iMax) { return sRandom.Next(iMin, iMax); }
        /// <summary>
        /// Never returns iMax, since NextDouble stays below 1, unlike Unity, whose float Range can
        /// return max.
        /// </summary>
        public static float Range(float iMin, float iMax) { return iMin + (float)sRandom.NextDouble() * (iMax - iMin); }
        /// <summary>
        /// Never 1 in this stub, unlike Unity, whose Random.value can be 1.
        /// </summary>
        public static float value { get { return (float)sRandom.NextDouble(); } }
    }
}
