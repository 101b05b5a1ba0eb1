// Stand-in for the Godot engine, not the real GodotSharp: Node3D and its local/global transforms.
namespace Godot;

public partial class Node3D : Node
{
    private bool _visible = true;

    public Transform3D Transform { get; set; } = Transform3D.Identity;

    public Vector3 Position
    {
        get => Transform.Origin;
        set => Transform = new Transform3D(Transform.Basis, value);
    }

    public Basis Basis
    {
        get => Transform.Basis;
        set => Transform = new Transform3D(value, Transform.Origin);
    }

    public Vector3 Rotation
    {
        get => Basis.GetEuler();
        set => Basis = Basis.FromEuler(value);
    }

    public Quaternion Quaternion
    {
        get => Basis.GetRotationQuaternion();
        set => Basis = new Basis(value);
    }

    public Transform3D GlobalTransform
    {
        get => ParentTransform() * Transform;
        set => Transform = ParentTransform().AffineInverse() * value;
    }

    public Vector3 GlobalPosition
    {
        get => GlobalTransform.Origin;
        set => GlobalTransform = new Transform3D(GlobalTransform.Basis, value);
    }

    public bool Visible
    {
        get => _visible;
        set => _visible = value;
    }

    public void RotateY(float angle) => Basis = new Basis(Vector3.Up, angle) * Basis;

    public World3D GetWorld3D() => GetViewport()?.World3D;

    private Transform3D ParentTransform()
    {
        // Walks past parents that are not Node3D to the nearest Node3D ancestor. In Godot, a
        // parent that is not a Node3D breaks the chain, so the node's global transform equals its
        // local one.
        for (Node node = GetParent(); node != null; node = node.GetParent())
        {
            if (node is Node3D parent)
                return parent.GlobalTransform;
        }
        return Transform3D.Identity;
    }
}

// No physics engine: the world has no direct space state, so ray queries take the caller's own
// "no physics space" path.
public partial class World3D : Resource
{
    public PhysicsDirectSpaceState3D DirectSpaceState => null;
}

public partial class PhysicsDirectSpaceState3D : GodotObject
{
    public Collections.Dictionary IntersectRay(PhysicsRayQueryParameters3D parameters) => new();
}

public partial class PhysicsRayQueryParameters3D : RefCounted
{
    public Vector3 From { get; set; }

    public Vector3 To { get; set; }

    public uint CollisionMask { get; set; } = uint.MaxValue;

    public Collections.Array<Rid> Exclude { get; set; } = new();

    public static PhysicsRayQueryParameters3D Create(Vector3 from, Vector3 to, uint collisionMask = uint.MaxValue, Collections.Array<Rid> exclude = null)
        => new() { From = from, To = to, CollisionMask = collisionMask, Exclude = exclude ?? new() };
}
