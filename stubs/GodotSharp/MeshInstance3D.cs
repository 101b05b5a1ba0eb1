// Stand-in for the Godot engine, not the real GodotSharp: visual instances and MeshInstance3D with its
// per-surface override materials.
using System.Collections.Generic;

namespace Godot;

public partial class VisualInstance3D : Node3D
{
}

public partial class GeometryInstance3D : VisualInstance3D
{
}

public partial class MeshInstance3D : GeometryInstance3D
{
    private readonly Dictionary<int, Material> _surfaceOverrides = new();

    public Material GetSurfaceOverrideMaterial(int surface) => _surfaceOverrides.GetValueOrDefault(surface);

    public void SetSurfaceOverrideMaterial(int surface, Material material) => _surfaceOverrides[surface] = material;
}
