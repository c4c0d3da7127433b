// Stand-in of the game's TaleWorlds.Library: vectors, frames and the message log.
using System;

namespace TaleWorlds.Library
{
    public struct Vec2
    {
        public float x;
        public float y;

        public Vec2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public float X => x;
        public float Y => y;

        public Vec3 ToVec3() => new Vec3(x, y, 0f);
        public float Distance(Vec2 v) => ToVec3().Distance(v.ToVec3());
        public static Vec2 operator -(Vec2 v) => new Vec2(-v.x, -v.y);
    }

    public struct Vec3
    {
        public float x;
        public float y;
        public float z;
        public float w;

        public Vec3(float x, float y, float z, float w = -1f)
        {
            this.x = x;
            this.y = y;
            this.z = z;
            this.w = w;
        }

        public static readonly Vec3 Zero = new Vec3(0f, 0f, 0f);
        public static readonly Vec3 Side = new Vec3(1f, 0f, 0f);
        public static readonly Vec3 Up = new Vec3(0f, 0f, 1f);
        public static readonly Vec3 Invalid = new Vec3(float.NaN, float.NaN, float.NaN);

        public float X => x;
        public float Y => y;
        public float Z => z;
        public Vec2 AsVec2 => new Vec2(x, y);
        public float Length => (float)Math.Sqrt(x * x + y * y + z * z);
        public bool IsValid => !float.IsNaN(x) && !float.IsNaN(y) && !float.IsNaN(z);

        public float Distance(Vec3 v) => (this - v).Length;
        public float DistanceSquared(Vec3 v) => DotProduct(this - v, this - v);
        public Vec3 NormalizedCopy() => Length > 0f ? this * (1f / Length) : this;

        public static float DotProduct(Vec3 a, Vec3 b) => a.x * b.x + a.y * b.y + a.z * b.z;
        public static Vec3 CrossProduct(Vec3 a, Vec3 b) => new Vec3(a.y * b.z - a.z * b.y, a.z * b.x - a.x * b.z, a.x * b.y - a.y * b.x);

        public static Vec3 operator +(Vec3 a, Vec3 b) => new Vec3(a.x + b.x, a.y + b.y, a.z + b.z);
        public static Vec3 operator -(Vec3 a, Vec3 b) => new Vec3(a.x - b.x, a.y - b.y, a.z - b.z);
        public static Vec3 operator -(Vec3 v) => new Vec3(-v.x, -v.y, -v.z);
        public static Vec3 operator *(Vec3 v, float f) => new Vec3(v.x * f, v.y * f, v.z * f);
        public static bool operator ==(Vec3 a, Vec3 b) => a.x == b.x && a.y == b.y && a.z == b.z;
        public static bool operator !=(Vec3 a, Vec3 b) => !(a == b);
        public override bool Equals(object obj) => obj is Vec3 v && this == v;
        public override int GetHashCode() => x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
    }

    public struct Mat3
    {
        public Vec3 s;
        public Vec3 f;
        public Vec3 u;

        public static Mat3 Identity => new Mat3 { s = Vec3.Side, f = new Vec3(0f, 1f, 0f), u = Vec3.Up };

        public void RotateAboutForward(float a)
        {
            Vec3 side = s * (float)Math.Cos(a) - u * (float)Math.Sin(a);
            u = s * (float)Math.Sin(a) + u * (float)Math.Cos(a);
            s = side;
        }
    }

    public struct MatrixFrame
    {
        public Mat3 rotation;
        public Vec3 origin;

        public static MatrixFrame Identity => new MatrixFrame { rotation = Mat3.Identity, origin = Vec3.Zero };

        public MatrixFrame Elevate(float a) => new MatrixFrame { rotation = rotation, origin = origin + rotation.u * a };
        public MatrixFrame Advance(float a) => new MatrixFrame { rotation = rotation, origin = origin + rotation.f * a };
        public Vec3 GetScale() => new Vec3(rotation.s.Length, rotation.f.Length, rotation.u.Length);

        public void Scale(Vec3 scale)
        {
            rotation.s = rotation.s * scale.x;
            rotation.f = rotation.f * scale.y;
            rotation.u = rotation.u * scale.z;
        }
    }

    public class InformationMessage
    {
        public string Information { get; }

        public InformationMessage(string information)
        {
            Information = information;
        }
    }

    public static class InformationManager
    {
        // The game's message log: here the console.
        public static void DisplayMessage(InformationMessage message) => Console.WriteLine(message.Information);
    }
}
