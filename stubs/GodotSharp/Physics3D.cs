// Stand-in for the Godot engine, not the real GodotSharp: collision objects and physics bodies (no
// physics engine: layers, masks and the simulating flag are only recorded).
namespace Godot;

public partial class CollisionObject3D : Node3D
{
    public uint CollisionLayer { get; set; } = 1;

    public uint CollisionMask { get; set; } = 1;

    public Rid GetRid() => new(GetInstanceId());
}

public partial class PhysicsBody3D : CollisionObject3D
{
}

public partial class CharacterBody3D : PhysicsBody3D
{
}

public partial class PhysicalBone3D : PhysicsBody3D
{
    // Not in GodotSharp 4.4.1; served as the code calls it.
    public bool Freeze { get; set; } = true;
}

public partial class PhysicalBoneSimulator3D : Node3D
{
}
