// Stand-in for the Godot engine, not the real GodotSharp: 3D float vector.
using System;

namespace Godot;

public partial struct Vector3
{
    public float X;
    public float Y;
    public float Z;

    public Vector3(float x, float y, float z)
    {
        X = x;
        Y = y;
        Z = z;
    }

    public static Vector3 Zero => new Vector3(0f, 0f, 0f);
    public static Vector3 One => new Vector3(1f, 1f, 1f);
    public static Vector3 Up => new Vector3(0f, 1f, 0f);
    public static Vector3 Down => new Vector3(0f, -1f, 0f);
    public static Vector3 Right => new Vector3(1f, 0f, 0f);
    public static Vector3 Left => new Vector3(-1f, 0f, 0f);
    public static Vector3 Forward => new Vector3(0f, 0f, -1f);
    public static Vector3 Back => new Vector3(0f, 0f, 1f);

    public float LengthSquared() => X * X + Y * Y + Z * Z;
    public float Length() => MathF.Sqrt(LengthSquared());
    public float Dot(Vector3 with) => X * with.X + Y * with.Y + Z * with.Z;
    public float DistanceTo(Vector3 to) => (to - this).Length();

    public Vector3 Cross(Vector3 with) => new Vector3(
        Y * with.Z - Z * with.Y,
        Z * with.X - X * with.Z,
        X * with.Y - Y * with.X);

    public Vector3 Normalized()
    {
        float len = Length();
        return len == 0f ? this : new Vector3(X / len, Y / len, Z / len);
    }

    public bool IsEqualApprox(Vector3 other) =>
        Mathf.IsEqualApprox(X, other.X) && Mathf.IsEqualApprox(Y, other.Y) && Mathf.IsEqualApprox(Z, other.Z);

    public static Vector3 operator +(Vector3 a, Vector3 b) => new Vector3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => new Vector3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
    public static Vector3 operator -(Vector3 v) => new Vector3(-v.X, -v.Y, -v.Z);
    public static Vector3 operator *(Vector3 v, float s) => new Vector3(v.X * s, v.Y * s, v.Z * s);
    public static Vector3 operator *(float s, Vector3 v) => new Vector3(v.X * s, v.Y * s, v.Z * s);
    public static Vector3 operator /(Vector3 v, float s) => new Vector3(v.X / s, v.Y / s, v.Z / s);
    public static bool operator ==(Vector3 a, Vector3 b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Vector3 a, Vector3 b) => !(a == b);

    public override bool Equals(object obj) => obj is Vector3 other && this == other;
    public override int GetHashCode() => HashCode.Combine(X, Y, Z);
    public override string ToString() => FormattableString.Invariant($"({X}, {Y}, {Z})");
}
