// Stand-in for the Godot engine, not the real GodotSharp: Path3D and PathFollow3D.
namespace Godot;

public partial class Path3D : Node3D
{
    public Curve3D Curve { get; set; }
}

public partial class PathFollow3D : Node3D
{
    public float Progress { get; set; }
}
