// A stand-in for the Unity engine: its vector, rotation and colour types, with the math handed on
// to System.Numerics.
using System;
using System.Globalization;
using Numerics = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero => new Vector3(0, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public static Vector3 forward => new Vector3(0, 0, 1);

        public float magnitude => ToNumerics().Length();
        public Vector3 normalized => magnitude > 1e-5f ? this * (1 / magnitude) : zero;

        public static Vector3 operator +(Vector3 a, Vector3 b) => From(a.ToNumerics() + b.ToNumerics());
        public static Vector3 operator -(Vector3 a, Vector3 b) => From(a.ToNumerics() - b.ToNumerics());
        public static Vector3 operator *(Vector3 a, float d) => From(a.ToNumerics() * d);

        public static float Distance(Vector3 a, Vector3 b) => (a - b).magnitude;

        public static Vector3 Lerp(Vector3 a, Vector3 b, float t)
        {
            return From(Numerics.Vector3.Lerp(a.ToNumerics(), b.ToNumerics(), Math.Clamp(t, 0f, 1f)));
        }

        internal static float Dot(Vector3 a, Vector3 b) => Numerics.Vector3.Dot(a.ToNumerics(), b.ToNumerics());

        internal Numerics.Vector3 ToNumerics() => new Numerics.Vector3(x, y, z);

        internal static Vector3 From(Numerics.Vector3 v) => new Vector3(v.X, v.Y, v.Z);

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "({0:F2}, {1:F2}, {2:F2})", x, y, z);
        }
    }

    public struct Quaternion
    {
        /// <summary>
        /// This stub keeps its rotation in a private System.Numerics quaternion. Unity's Quaternion
        /// exposes public x, y, z and w fields instead.
        /// </summary>
        private Numerics.Quaternion value;

        private Quaternion(Numerics.Quaternion value)
        {
            this.value = value;
        }

        public static Quaternion identity => new Quaternion(Numerics.Quaternion.Identity);

        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(a.value * b.value);

        public static Vector3 operator *(Quaternion q, Vector3 v)
        {
            return Vector3.From(Numerics.Vector3.Transform(v.ToNumerics(), q.value));
        }

        /// <summary>
        /// Turns z degrees about z, then x about x, then y about y, as the engine does.
        /// </summary>
        public static Quaternion Euler(float x, float y, float z)
        {
            const float radians = MathF.PI / 180;
            return new Quaternion(Numerics.Quaternion.CreateFromYawPitchRoll(y * radians, x * radians, z * radians));
        }

        public static Quaternion Inverse(Quaternion q) => new Quaternion(Numerics.Quaternion.Inverse(q.value));

        /// <summary>
        /// The rotation whose forward (z) axis points along forward, with its y axis kept up.
        /// </summary>
        public static Quaternion LookRotation(Vector3 forward)
        {
            // Unlike Unity, which handles a zero look vector by returning the identity rotation,
            // this stub normalizes and crosses with y without any check.
            Numerics.Vector3 f = Numerics.Vector3.Normalize(forward.ToNumerics());
            Numerics.Vector3 r = Numerics.Vector3.Normalize(Numerics.Vector3.Cross(Numerics.Vector3.UnitY, f));
            Numerics.Vector3 u = Numerics.Vector3.Cross(f, r);
            var axes = new Numerics.Matrix4x4(r.X, r.Y, r.Z, 0, u.X, u.Y, u.Z, 0, f.X, f.Y, f.Z, 0, 0, 0, 0, 1);
            return new Quaternion(Numerics.Quaternion.CreateFromRotationMatrix(axes));
        }
    }

    public struct Color
    {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a)
        {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public override string ToString()
        {
            return string.Format(CultureInfo.InvariantCulture, "RGBA({0:F3}, {1:F3}, {2:F3}, {3:F3})", r, g, b, a);
        }
    }
}
