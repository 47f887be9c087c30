// Stand-in for Unity's math types (UnityEngine is not available here): only what the scripts and the scene call.
using System;
using System.Globalization;

namespace UnityEngine
{
    /// <summary>
    /// Vector, quaternion, color, ray, box and rect math; a quaternion rotates a vector as q v q⁻¹,
    /// and Bounds measures where a ray enters for the raycast.
    /// </summary>
    public struct Vector3
    {
        public float x, y, z;
        public Vector3(float x, float y, float z) { this.x = x; this.y = y; this.z = z; }
        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 one => new Vector3(1, 1, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);
        internal float this[int i] => i == 0 ? x : i == 1 ? y : z;
        public float magnitude => MathF.Sqrt(Dot(this, this));
        /// <summary>
        /// Only an exact zero gives zero here; Unity returns zero for any magnitude below 1e-5.
        /// </summary>
        public Vector3 normalized => magnitude > 0 ? this / magnitude : zero;
        public static float Dot(Vector3 a, Vector3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vector3 Cross(Vector3 a, Vector3 b) => new Vector3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);
        public static Vector3 Scale(Vector3 a, Vector3 b) => new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator -(Vector3 a) => new Vector3(-a.x, -a.y, -a.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 operator *(float d, Vector3 a) => a * d;
        public static Vector3 operator /(Vector3 a, float d) => new Vector3(a.x / d, a.y / d, a.z / d);
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
    }

    public struct Quaternion
    {
        public float x, y, z, w;
        public Quaternion(float x, float y, float z, float w) { this.x = x; this.y = y; this.z = z; this.w = w; }
        public static Quaternion identity => new Quaternion(0, 0, 0, 1);
        public static Quaternion Inverse(Quaternion q) => new Quaternion(-q.x, -q.y, -q.z, q.w);

        public static Quaternion AngleAxis(float angle, Vector3 axis)
        {
            var half = angle * MathF.PI / 360;
            var v = axis.normalized * MathF.Sin(half);
            return new Quaternion(v.x, v.y, v.z, MathF.Cos(half));
        }

        // the rotation whose forward is f and whose up leans to up (from the basis right, up, forward)
        public static Quaternion LookRotation(Vector3 f, Vector3 up)
        {
            f = f.normalized;
            var r = Vector3.Cross(up, f).normalized;
            var u = Vector3.Cross(f, r);
            if (r.x + u.y + f.z > 0) { var s = 2 * MathF.Sqrt(1 + r.x + u.y + f.z); return new Quaternion((u.z - f.y) / s, (f.x - r.z) / s, (r.y - u.x) / s, s / 4); }
            if (r.x > u.y && r.x > f.z) { var s = 2 * MathF.Sqrt(1 + r.x - u.y - f.z); return new Quaternion(s / 4, (r.y + u.x) / s, (f.x + r.z) / s, (u.z - f.y) / s); }
            if (u.y > f.z) { var s = 2 * MathF.Sqrt(1 + u.y - r.x - f.z); return new Quaternion((r.y + u.x) / s, s / 4, (u.z + f.y) / s, (f.x - r.z) / s); }
            var t = 2 * MathF.Sqrt(1 + f.z - r.x - u.y);
            return new Quaternion((f.x + r.z) / t, (u.z + f.y) / t, t / 4, (r.y - u.x) / t);
        }

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
            a.w * b.x + a.x * b.w + a.y * b.z - a.z * b.y,
            a.w * b.y - a.x * b.z + a.y * b.w + a.z * b.x,
            a.w * b.z + a.x * b.y - a.y * b.x + a.z * b.w,
            a.w * b.w - a.x * b.x - a.y * b.y - a.z * b.z);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            var p = q * new Quaternion(v.x, v.y, v.z, 0) * Inverse(q);
            return new Vector3(p.x, p.y, p.z);
        }
    }

    public struct Color
    {
        public float r, g, b, a;
        public Color(float r, float g, float b, float a = 1) { this.r = r; this.g = g; this.b = b; this.a = a; }
        public static Color red => new Color(1, 0, 0);
        public static Color green => new Color(0, 1, 0);
        public static Color blue => new Color(0, 0, 1);
        public static Color yellow => new Color(1, 1, 0);
        public static Color white => new Color(1, 1, 1);
        /// <summary>
        /// Exact per-channel equality here; Unity's Color == compares as a Vector4 and allows a
        /// tiny difference.
        /// </summary>
        public static bool operator ==(Color p, Color q) => p.r == q.r && p.g == q.g && p.b == q.b && p.a == q.a;
        public static bool operator !=(Color p, Color q) => !(p == q);
        public override bool Equals(object o) => o is Color c && c == this;
        public override int GetHashCode() => (r, g, b, a).GetHashCode();
        public override string ToString() => string.Format(CultureInfo.InvariantCulture, "RGBA({0:F2}, {1:F2}, {2:F2}, {3:F2})", r, g, b, a);
    }

    public struct Ray
    {
        public Vector3 origin, direction;
        public Ray(Vector3 origin, Vector3 direction) { this.origin = origin; this.direction = direction.normalized; }
    }

    public struct Bounds
    {
        public Vector3 center, size;
        public Bounds(Vector3 center, Vector3 size) { this.center = center; this.size = size; }
        public bool IntersectRay(Ray ray) => Distance(ray) >= 0;

        // how far along the ray it enters the box (slab method), or -1 where it misses
        internal float Distance(Ray ray)
        {
            float near = 0, far = float.MaxValue;
            for (var i = 0; i < 3; i++)
            {
                float o = ray.origin[i], d = ray.direction[i], c = center[i], e = size[i] / 2;
                if (d == 0) { if (MathF.Abs(o - c) > e) return -1; continue; }
                float t1 = (c - e - o) / d, t2 = (c + e - o) / d;
                near = MathF.Max(near, MathF.Min(t1, t2));
                far = MathF.Min(far, MathF.Max(t1, t2));
            }
            return near <= far ? near : -1;
        }
    }

    public struct RaycastHit
    {
        public Vector3 point;
    }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask mask) => mask.value;
        public static implicit operator LayerMask(int value) => new LayerMask { value = value };
    }

    public struct Rect
    {
        public float x, y, width, height;
        public Rect(float x, float y, float width, float height) { this.x = x; this.y = y; this.width = width; this.height = height; }
    }
}
