// Stand-in for Unity's math types: Vector2, Vector3, Quaternion, Mathf and Random, handing on to System.Numerics.
using N3 = System.Numerics.Vector3;
using NQ = System.Numerics.Quaternion;

namespace UnityEngine
{
    public struct Vector2
    {
        public float x, y;
        public Vector2(float x, float y) { this.x = x; this.y = y; }
    }

    /// <summary>
    /// No == operator is defined here, so vectors compare only through Equals, field by field and
    /// exactly. Unity's == treats vectors within a tiny distance of each other as equal.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static implicit operator N3(Vector3 v) => new N3(v.x, v.y, v.z);
        public static implicit operator Vector3(N3 v) => new Vector3(v.X, v.Y, v.Z);
        public static Vector3 zero => default;
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 forward => new Vector3(0, 0, 1);
        public float magnitude => ((N3)this).Length();
        public Vector3 normalized => magnitude > 1e-5f ? this / magnitude : zero;
        public static Vector3 operator +(Vector3 a, Vector3 b) => (N3)a + (N3)b;
        public static Vector3 operator -(Vector3 a, Vector3 b) => (N3)a - (N3)b;
        public static Vector3 operator -(Vector3 a) => -(N3)a;
        public static Vector3 operator *(Vector3 a, float d) => (N3)a * d;
        public static Vector3 operator *(float d, Vector3 a) => (N3)a * d;
        public static Vector3 operator /(Vector3 a, float d) => (N3)a / d;
        public static float Distance(Vector3 a, Vector3 b) => N3.Distance(a, b);
        public static Vector3 Lerp(Vector3 a, Vector3 b, float t) => N3.Lerp(a, b, System.Math.Clamp(t, 0f, 1f));
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        NQ q;
        Quaternion(NQ q) { this.q = q; }
        const float Deg = System.MathF.PI / 180f;
        public static Quaternion identity => new Quaternion(NQ.Identity);
        // Unity's order: z, then x, then y, as in System.Numerics' roll, pitch, yaw.
        public static Quaternion Euler(float x, float y, float z) => new Quaternion(NQ.CreateFromYawPitchRoll(y * Deg, x * Deg, z * Deg));
        public static Quaternion LookRotation(Vector3 f) =>
            Euler(-System.MathF.Atan2(f.y, System.MathF.Sqrt(f.x * f.x + f.z * f.z)) / Deg, System.MathF.Atan2(f.x, f.z) / Deg, 0);
        public static Quaternion Slerp(Quaternion a, Quaternion b, float t) => new Quaternion(NQ.Slerp(a.q, b.q, System.Math.Clamp(t, 0f, 1f)));
        public static Quaternion Inverse(Quaternion a) => new Quaternion(NQ.Inverse(a.q));
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.q * b.q);
        public static Vector3 operator *(Quaternion a, Vector3 v) => N3.Transform(v, a.q);
    }

    public static class Mathf
    {
        public const float PI = System.MathF.PI;
        public const float Rad2Deg = 180f / System.MathF.PI;
        public static float Atan(float f) => System.MathF.Atan(f);
        public static float Atan2(float y, float x) => System.MathF.Atan2(y, x);
    }

    public static class Random
    {
        static readonly System.Random random = new System.Random();
        // 0 to 1, both included.
        public static float value => random.Next(16777217) / 16777216f;
        public static int Range(int min, int max) => max > min ? random.Next(min, max) : min;
        public static float Range(float min, float max) => min + value * (max - min);
    }
}
