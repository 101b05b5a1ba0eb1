// Stand-in for the Godot engine, not the real GodotSharp: 3D affine transform (basis + origin).
using System;

namespace Godot;

public partial struct Transform3D
{
    public Basis Basis;
    public Vector3 Origin;

    public Transform3D(Basis basis, Vector3 origin)
    {
        Basis = basis;
        Origin = origin;
    }

    public static Transform3D Identity => new Transform3D(Basis.Identity, Vector3.Zero);

    public Transform3D AffineInverse()
    {
        Basis inv = Basis.Inverse();
        return new Transform3D(inv, inv * -Origin);
    }

    public static Transform3D operator *(Transform3D a, Transform3D b) =>
        new Transform3D(a.Basis * b.Basis, a.Basis * b.Origin + a.Origin);
    public static Vector3 operator *(Transform3D t, Vector3 v) => t.Basis * v + t.Origin;
    public static bool operator ==(Transform3D a, Transform3D b) => a.Basis == b.Basis && a.Origin == b.Origin;
    public static bool operator !=(Transform3D a, Transform3D b) => !(a == b);

    public override bool Equals(object obj) => obj is Transform3D other && this == other;
    public override int GetHashCode() => HashCode.Combine(Basis, Origin);
}
