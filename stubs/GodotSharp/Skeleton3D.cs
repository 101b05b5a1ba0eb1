// Stand-in for the Godot engine, not the real GodotSharp: Skeleton3D, bones by name with pose rotations.
using System;
using System.Collections.Generic;

namespace Godot;

public partial class Skeleton3D : Node3D
{
    private readonly List<string> _boneNames = new();
    private readonly List<Quaternion> _poseRotations = new();

    public int AddBone(string name)
    {
        _boneNames.Add(name);
        _poseRotations.Add(Quaternion.Identity);
        return _boneNames.Count - 1;
    }

    public int FindBone(string name) => _boneNames.IndexOf(name);

    // A missing bone (index -1) or an out-of-range index is ignored, as the engine does after its error.
    public Quaternion GetBonePoseRotation(int boneIdx)
        => boneIdx >= 0 && boneIdx < _poseRotations.Count ? _poseRotations[boneIdx] : Quaternion.Identity;

    public void SetBonePoseRotation(int boneIdx, Quaternion rotation)
    {
        if (boneIdx >= 0 && boneIdx < _poseRotations.Count)
            _poseRotations[boneIdx] = rotation;
    }

    // No physics engine: the bones' simulation is not modelled.
    [Obsolete("This method is deprecated.")]
    public void PhysicalBonesStartSimulation(Collections.Array<StringName> bones = null) { }

    [Obsolete("This method is deprecated.")]
    public void PhysicalBonesStopSimulation() { }
}
