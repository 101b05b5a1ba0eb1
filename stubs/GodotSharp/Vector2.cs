// Stand-in for the Godot engine, not the real GodotSharp: 2D float vector.
using System;

namespace Godot;

public partial struct Vector2
{
    public float X;
    public float Y;

    public Vector2(float x, float y)
    {
        X = x;
        Y = y;
    }

    public static Vector2 Zero => new Vector2(0f, 0f);

    public float LengthSquared() => X * X + Y * Y;
    public float Length() => MathF.Sqrt(LengthSquared());
    public float Dot(Vector2 with) => X * with.X + Y * with.Y;

    public Vector2 Normalized()
    {
        float len = Length();
        return len == 0f ? this : new Vector2(X / len, Y / len);
    }

    public bool IsEqualApprox(Vector2 other) =>
        Mathf.IsEqualApprox(X, other.X) && Mathf.IsEqualApprox(Y, other.Y);

    public static Vector2 operator +(Vector2 a, Vector2 b) => new Vector2(a.X + b.X, a.Y + b.Y);
    public static Vector2 operator -(Vector2 a, Vector2 b) => new Vector2(a.X - b.X, a.Y - b.Y);
    public static Vector2 operator -(Vector2 v) => new Vector2(-v.X, -v.Y);
    public static Vector2 operator *(Vector2 v, float s) => new Vector2(v.X * s, v.Y * s);
    public static Vector2 operator *(float s, Vector2 v) => new Vector2(v.X * s, v.Y * s);
    public static Vector2 operator /(Vector2 v, float s) => new Vector2(v.X / s, v.Y / s);
    public static bool operator ==(Vector2 a, Vector2 b) => a.X == b.X && a.Y == b.Y;
    public static bool operator !=(Vector2 a, Vector2 b) => !(a == b);

    public override bool Equals(object obj) => obj is Vector2 other && this == other;
    public override int GetHashCode() => HashCode.Combine(X, Y);
    public override string ToString() => FormattableString.Invariant($"({X}, {Y})");
}
