// Stand-in for the Godot engine, not the real GodotSharp: Skeleton3D, bones by name with pose rotations.
using System;
using System.Collections.Generic;
using System.Linq;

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

    public int GetBoneCount() => _boneNames.Count;

    // A missing bone (index -1) or an out-of-range index is ignored, as the engine does after its error.
    public Quaternion GetBonePoseRotation(int boneIdx)
        => boneIdx >= 0 && boneIdx < _poseRotations.Count ? _poseRotations[boneIdx] : Quaternion.Identity;

    public void SetBonePoseRotation(int boneIdx, Quaternion rotation)
    {
        if (boneIdx >= 0 && boneIdx < _poseRotations.Count)
            _poseRotations[boneIdx] = rotation;
    }

    [Obsolete("This method is deprecated.")]
    public void PhysicalBonesStartSimulation(Collections.Array<StringName> bones = null)
    {
        // An empty list simulates every physical bone; otherwise the named ones.
        foreach (var bone in PhysicalBones())
        {
            if (bones == null || bones.Count == 0 || bones.Any(b => b == bone.Name))
                bone.Simulating = true;
        }
    }

    [Obsolete("This method is deprecated.")]
    public void PhysicalBonesStopSimulation()
    {
        foreach (var bone in PhysicalBones())
            bone.Simulating = false;
    }

    private IEnumerable<PhysicalBone3D> PhysicalBones() => SelfAndDescendants().OfType<PhysicalBone3D>();
}
