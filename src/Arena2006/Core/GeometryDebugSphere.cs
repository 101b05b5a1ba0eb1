using Godot;

namespace Arena2006.Core;

/// <summary>
/// Debug marker sphere; grunts toggle these with their editor debug state.
/// </summary>
public partial class GeometryDebugSphere : MeshInstance3D
{
}
