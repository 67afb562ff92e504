// Stand-in for the Unity engine: vectors, rotations, Mathf, Random and Time.
using System;
using N = System.Numerics;

namespace UnityEngine
{
    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 forward => new Vector3(0, 0, 1);
        public static Vector3 right => new Vector3(1, 0, 0);
        public static Vector3 up => new Vector3(0, 1, 0);
        public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
        public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vector3 operator *(Vector3 a, float d) => new Vector3(a.x * d, a.y * d, a.z * d);
        public static Vector3 ClampMagnitude(Vector3 v, float max) => v.magnitude > max ? v * (max / v.magnitude) : v;
        public override string ToString() => $"({x:F2}, {y:F2}, {z:F2})";
    }

    public struct Quaternion
    {
        const float D = MathF.PI / 180;
        internal N.Quaternion q;

        public static Quaternion identity => new Quaternion { q = N.Quaternion.Identity };
        internal Quaternion inverse => new Quaternion { q = N.Quaternion.Inverse(q) };

        // Applied Z, then X, then Y, as Unity does.
        public static Quaternion Euler(float x, float y, float z) => new Quaternion { q = N.Quaternion.CreateFromYawPitchRoll(y * D, x * D, z * D) };
        public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion { q = a.q * b.q };

        public static Vector3 operator *(Quaternion a, Vector3 v)
        {
            var r = N.Vector3.Transform(new N.Vector3(v.x, v.y, v.z), a.q);
            return new Vector3(r.X, r.Y, r.Z);
        }

        public static Quaternion LookRotation(Vector3 f)
        {
            if (f.magnitude == 0)
            {
                return identity;
            }
            f = f * (1 / f.magnitude);
            return Euler(-MathF.Asin(f.y) / D, MathF.Atan2(f.x, f.z) / D, 0);
        }

        public Vector3 eulerAngles
        {
            get
            {
                Vector3 f = this * Vector3.forward, r = this * Vector3.right, u = this * Vector3.up;
                float x = MathF.Asin(Math.Clamp(-f.y, -1, 1)), y = MathF.Atan2(-r.z, r.x), z = 0;
                // Looking straight up or down, yaw and roll turn about the same axis: roll is left 0.
                if (MathF.Abs(f.y) < 0.9999f)
                {
                    y = MathF.Atan2(f.x, f.z);
                    z = MathF.Atan2(r.y, u.y);
                }
                return new Vector3(Degrees(x), Degrees(y), Degrees(z));
            }
        }

        static float Degrees(float radians) => (radians / D + 360) % 360;
    }

    public static class Mathf
    {
        public const float PI = MathF.PI;
        public static float Pow(float f, float p) => MathF.Pow(f, p);
        public static float Clamp(float value, float min, float max) => value < min ? min : value > max ? max : value;
    }

    public static class Random
    {
        static System.Random random = new System.Random();
        /// <summary>
        /// Never 1 in this stub, as System.Random.NextSingle excludes it; Unity's Random.value
        /// includes both 0 and 1.
        /// </summary>
        public static float value => random.NextSingle();
        public static void InitState(int seed) => random = new System.Random(seed);
    }

    public static class Time
    {
        /// <summary>
        /// Fixed at 0.02 here, so every frame is 20 ms of game time; in Unity deltaTime is measured
        /// and changes from frame to frame.
        /// </summary>
        public const float deltaTime = 0.02f;
    }
}
