// Stand-in for Unity's math types (UnityEngine): Vector3, Vector2, Quaternion, Mathf, Ray and
// RaycastHit, with only the members that src/ and host/ call.
using System;
using System.Globalization;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }

        public static Vector3 zero { get { return new Vector3(0, 0, 0); } }
        public static Vector3 one { get { return new Vector3(1, 1, 1); } }
        public static Vector3 up { get { return new Vector3(0, 1, 0); } }
        public static Vector3 down { get { return new Vector3(0, -1, 0); } }
        public static Vector3 forward { get { return new Vector3(0, 0, 1); } }
        public static Vector3 back { get { return new Vector3(0, 0, -1); } }
        public static Vector3 right { get { return new Vector3(1, 0, 0); } }
        public static Vector3 left { get { return new Vector3(-1, 0, 0); } }

        public float magnitude { get { return (float)Math.Sqrt(x * x + y * y + z * z); } }
        public Vector3 normalized { get { float m = magnitude; return m > 1e-5f ? this / m : zero; } }

        public static float Distance(Vector3 a, Vector3 b) { return (a - b).magnitude; }
        public static float Dot(Vector3 a, Vector3 b) { return a.x * b.x + a.y * b.y + a.z * b.z; }
        public static Vector3 Cross(Vector3 a, Vector3 b)
        {
            return new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b) { return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z); }
        public static Vector3 operator -(Vector3 a, Vector3 b) { return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z); }
        public static Vector3 operator -(Vector3 a) { return new Vector3(-a.x, -a.y, -a.z); }
        public static Vector3 operator *(Vector3 a, float d) { return new Vector3(a.x * d, a.y * d, a.z * d); }
        public static Vector3 operator *(float d, Vector3 a) { return a * d; }
        public static Vector3 operator /(Vector3 a, float d) { return new Vector3(a.x / d, a.y / d, a.z / d); }
        /// <summary>
        /// Each component is compared exactly, while Unity's Vector3 == returns true for vectors
        /// that are only approximately equal.
        /// </summary>
        public static bool operator ==(Vector3 a, Vector3 b) { return a.x == b.x && a.y == b.y && a.z == b.z; }
        public static bool operator !=(Vector3 a, Vector3 b) { return !(a == b); }
        public override bool Equals(object other) { return other is Vector3 && this == (Vector3)other; }
        public override int GetHashCode() { return HashCode.Combine(x, y, z); }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    public struct Quaternion
    {
        /// <summary>
        /// Unity's identity is (0, 0, 0, 1), but this struct has no components at all.
        /// </summary>
        public static Quaternion identity { get { return new Quaternion(); } }
    }

    public struct Ray
    {
        public Vector3 origin;
        public Vector3 direction;

        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    public static class Mathf
    {
        public const float Infinity = float.PositiveInfinity;

        public static int FloorToInt(float f) { return (int)Math.Floor(f); }
        public static int RoundToInt(float f) { return (int)Math.Round(f, MidpointRounding.ToEven); }
        public static float Ceil(float f) { return (float)Math.Ceiling(f); }
        public static float Max(float a, float b) { return a > b ? a : b; }
        public static float Sign(float f) { return f >= 0 ? 1f : -1f; }

        static readonly int[] perm = MakePermutation();

        static int[] MakePermutation()
        {
            int[] p = new int[512];
            int[] shuffled = new int[256];
            for (int i = 0; i < 256; i++) shuffled[i] = i;
            new Random(1).Shuffle(shuffled);
            for (int i = 0; i < 512; i++) p[i] = shuffled[i & 255];
            return p;
        }

        static float Fade(float t) { return t * t * t * (t * (t * 6 - 15) + 10); }

        static float Gradient(int hash, float x, float y)
        {
            switch (hash & 7)
            {
                case 0: return x + y;
                case 1: return -x + y;
                case 2: return x - y;
                case 3: return -x - y;
                case 4: return x;
                case 5: return -x;
                case 6: return y;
                default: return -y;
            }
        }

        /// <summary>
        /// 2-D gradient noise: a gradient at every whole lattice point, blended with the quintic
        /// fade, scaled from about -1..1 into 0..1.
        /// </summary>
        public static float PerlinNoise(float x, float y)
        {
            int xi = (int)Math.Floor(x), yi = (int)Math.Floor(y);
            float xf = x - xi, yf = y - yi;
            int X = xi & 255, Y = yi & 255;
            float u = Fade(xf), v = Fade(yf);
            float a = Lerp(Gradient(perm[perm[X] + Y], xf, yf), Gradient(perm[perm[X + 1] + Y], xf - 1, yf), u);
            float b = Lerp(Gradient(perm[perm[X] + Y + 1], xf, yf - 1), Gradient(perm[perm[X + 1] + Y + 1], xf - 1, yf - 1), u);
            float n = (Lerp(a, b, v) + 1) / 2;
            // The result is clamped to 0..1 here, while Unity's PerlinNoise may return values
            // slightly outside that range. This noise also does not give the same values as
            // Unity's.
            return n < 0 ? 0 : n > 1 ? 1 : n;
        }

        static float Lerp(float a, float b, float t) { return a + (b - a) * t; }
    }
}
