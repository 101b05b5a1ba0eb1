// Stand-in for the Godot engine, not the real GodotSharp: rotation quaternion.
using System;

namespace Godot;

public partial struct Quaternion
{
    public float X;
    public float Y;
    public float Z;
    public float W;

    public Quaternion(float x, float y, float z, float w)
    {
        X = x;
        Y = y;
        Z = z;
        W = w;
    }

    /// <summary>
    /// This stub normalizes any nonzero axis itself, and a zero-length axis gives the identity.
    /// Godot's constructor expects a normalized axis and throws in debug builds otherwise.
    /// </summary>
    public Quaternion(Vector3 axis, float angle)
    {
        float len = axis.Length();
        if (len == 0f)
        {
            X = Y = Z = 0f;
            W = 1f;
            return;
        }
        float s = MathF.Sin(angle * 0.5f) / len;
        X = axis.X * s;
        Y = axis.Y * s;
        Z = axis.Z * s;
        W = MathF.Cos(angle * 0.5f);
    }

    public Quaternion(Basis b)
    {
        // m[row, col]: column vectors X, Y, Z of the basis.
        float m00 = b.X.X, m01 = b.Y.X, m02 = b.Z.X;
        float m10 = b.X.Y, m11 = b.Y.Y, m12 = b.Z.Y;
        float m20 = b.X.Z, m21 = b.Y.Z, m22 = b.Z.Z;
        float trace = m00 + m11 + m22;
        if (trace > 0f)
        {
            float s = MathF.Sqrt(trace + 1f) * 2f;
            W = 0.25f * s;
            X = (m21 - m12) / s;
            Y = (m02 - m20) / s;
            Z = (m10 - m01) / s;
        }
        else if (m00 > m11 && m00 > m22)
        {
            float s = MathF.Sqrt(1f + m00 - m11 - m22) * 2f;
            W = (m21 - m12) / s;
            X = 0.25f * s;
            Y = (m01 + m10) / s;
            Z = (m02 + m20) / s;
        }
        else if (m11 > m22)
        {
            float s = MathF.Sqrt(1f + m11 - m00 - m22) * 2f;
            W = (m02 - m20) / s;
            X = (m01 + m10) / s;
            Y = 0.25f * s;
            Z = (m12 + m21) / s;
        }
        else
        {
            float s = MathF.Sqrt(1f + m22 - m00 - m11) * 2f;
            W = (m10 - m01) / s;
            X = (m02 + m20) / s;
            Y = (m12 + m21) / s;
            Z = 0.25f * s;
        }
    }

    public static Quaternion Identity => new Quaternion(0f, 0f, 0f, 1f);

    public float Dot(Quaternion b) => X * b.X + Y * b.Y + Z * b.Z + W * b.W;
    public float Length() => MathF.Sqrt(Dot(this));
    /// <summary>
    /// Returns the conjugate without checking anything. Godot's Inverse throws in debug builds when
    /// the quaternion is not normalized.
    /// </summary>
    public Quaternion Inverse() => new Quaternion(-X, -Y, -Z, W);

    public Quaternion Normalized()
    {
        float len = Length();
        return len == 0f ? this : new Quaternion(X / len, Y / len, Z / len, W / len);
    }

    /// <summary>
    /// Inputs that are not normalized are accepted here. Godot's Slerp throws in debug builds for
    /// either one.
    /// </summary>
    public Quaternion Slerp(Quaternion to, float weight)
    {
        float cos = Dot(to);
        if (cos < 0f)
        {
            to = new Quaternion(-to.X, -to.Y, -to.Z, -to.W);
            cos = -cos;
        }
        float s0, s1;
        if (1f - cos > 1e-5f)
        {
            float omega = MathF.Acos(cos);
            float sin = MathF.Sin(omega);
            s0 = MathF.Sin((1f - weight) * omega) / sin;
            s1 = MathF.Sin(weight * omega) / sin;
            return new Quaternion(
                s0 * X + s1 * to.X, s0 * Y + s1 * to.Y, s0 * Z + s1 * to.Z, s0 * W + s1 * to.W);
        }
        s0 = 1f - weight;
        s1 = weight;
        return new Quaternion(
            s0 * X + s1 * to.X, s0 * Y + s1 * to.Y, s0 * Z + s1 * to.Z, s0 * W + s1 * to.W).Normalized();
    }

    public Vector3 GetEuler() => new Basis(this).GetEuler();

    public bool IsEqualApprox(Quaternion other) =>
        Mathf.IsEqualApprox(X, other.X) && Mathf.IsEqualApprox(Y, other.Y) &&
        Mathf.IsEqualApprox(Z, other.Z) && Mathf.IsEqualApprox(W, other.W);

    public static Quaternion operator *(Quaternion a, Quaternion b) => new Quaternion(
        a.W * b.X + a.X * b.W + a.Y * b.Z - a.Z * b.Y,
        a.W * b.Y - a.X * b.Z + a.Y * b.W + a.Z * b.X,
        a.W * b.Z + a.X * b.Y - a.Y * b.X + a.Z * b.W,
        a.W * b.W - a.X * b.X - a.Y * b.Y - a.Z * b.Z);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        // v' = v + 2w(u x v) + 2 u x (u x v), u = vector part.
        var u = new Vector3(q.X, q.Y, q.Z);
        Vector3 t = 2f * u.Cross(v);
        return v + q.W * t + u.Cross(t);
    }

    public static bool operator ==(Quaternion a, Quaternion b) =>
        a.X == b.X && a.Y == b.Y && a.Z == b.Z && a.W == b.W;
    public static bool operator !=(Quaternion a, Quaternion b) => !(a == b);

    public override bool Equals(object obj) => obj is Quaternion other && this == other;
    public override int GetHashCode() => HashCode.Combine(X, Y, Z, W);
}
