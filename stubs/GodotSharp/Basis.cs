// Stand-in for the Godot engine, not the real GodotSharp: 3x3 basis of column vectors X, Y, Z.
using System;

namespace Godot;

public partial struct Basis
{
    public Vector3 X;
    public Vector3 Y;
    public Vector3 Z;

    public Basis(Vector3 column0, Vector3 column1, Vector3 column2)
    {
        X = column0;
        Y = column1;
        Z = column2;
    }

    public Basis(Vector3 axis, float angle) : this(new Quaternion(axis, angle))
    {
    }

    public Basis(Quaternion q)
    {
        float x = q.X, y = q.Y, z = q.Z, w = q.W;
        X = new Vector3(1f - 2f * (y * y + z * z), 2f * (x * y + z * w), 2f * (x * z - y * w));
        Y = new Vector3(2f * (x * y - z * w), 1f - 2f * (x * x + z * z), 2f * (y * z + x * w));
        Z = new Vector3(2f * (x * z + y * w), 2f * (y * z - x * w), 1f - 2f * (x * x + y * y));
    }

    public static Basis Identity => new Basis(Vector3.Right, Vector3.Up, Vector3.Back);

    // YXZ order: Ry(y) * Rx(x) * Rz(z).
    public static Basis FromEuler(Vector3 euler) =>
        new Basis(Vector3.Up, euler.Y) * new Basis(Vector3.Right, euler.X) * new Basis(Vector3.Back, euler.Z);

    public Vector3 GetEuler()
    {
        // For Ry*Rx*Rz: m12 = -sin(x), m02/m22 = tan(y), m10/m11 = tan(z).
        float m12 = Z.Y;
        if (m12 < 1f - 1e-6f && m12 > -1f + 1e-6f)
        {
            return new Vector3(MathF.Asin(-m12), MathF.Atan2(Z.X, Z.Z), MathF.Atan2(X.Y, Y.Y));
        }
        // Gimbal lock: x = +-pi/2, put all remaining rotation into y.
        float x = m12 < 0f ? Mathf.Pi * 0.5f : -Mathf.Pi * 0.5f;
        return new Vector3(x, MathF.Atan2(-X.Z, X.X), 0f);
    }

    public Quaternion GetRotationQuaternion()
    {
        Basis b = Orthonormalized();
        if (b.Determinant() < 0f)
        {
            b = new Basis(-b.X, -b.Y, -b.Z);
        }
        return new Quaternion(b);
    }

    public Basis Transposed() => new Basis(
        new Vector3(X.X, Y.X, Z.X),
        new Vector3(X.Y, Y.Y, Z.Y),
        new Vector3(X.Z, Y.Z, Z.Z));

    public Basis Inverse()
    {
        // Rows of the inverse are (Y x Z, Z x X, X x Y) / det.
        float det = Determinant();
        // A zero determinant gives infinities or NaN here, whereas GodotSharp's Inverse throws for
        // a matrix that cannot be inverted.
        return new Basis(Y.Cross(Z) / det, Z.Cross(X) / det, X.Cross(Y) / det).Transposed();
    }

    public Basis Orthonormalized()
    {
        Vector3 x = X.Normalized();
        Vector3 y = (Y - x * x.Dot(Y)).Normalized();
        Vector3 z = (Z - x * x.Dot(Z) - y * y.Dot(Z)).Normalized();
        return new Basis(x, y, z);
    }

    public bool IsEqualApprox(Basis other) =>
        X.IsEqualApprox(other.X) && Y.IsEqualApprox(other.Y) && Z.IsEqualApprox(other.Z);

    private float Determinant() => X.Dot(Y.Cross(Z));

    public static Basis operator *(Basis a, Basis b) => new Basis(a * b.X, a * b.Y, a * b.Z);
    public static Vector3 operator *(Basis b, Vector3 v) => b.X * v.X + b.Y * v.Y + b.Z * v.Z;
    public static bool operator ==(Basis a, Basis b) => a.X == b.X && a.Y == b.Y && a.Z == b.Z;
    public static bool operator !=(Basis a, Basis b) => !(a == b);

    public override bool Equals(object obj) => obj is Basis other && this == other;
    public override int GetHashCode() => HashCode.Combine(X, Y, Z);
}
