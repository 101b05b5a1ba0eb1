using Arena2006.Entities.Weapons;
using Godot;

// The arena's scenes, built as the engine would load them; the tests build the same nodes.
public static class ArenaScenes
{
    // A grunt with the child nodes its NodePaths and GetNode calls name, as grunt.tscn holds them.
    public static GruntEnemy Grunt(string name, Vector3 position)
    {
        var grunt = new GruntEnemy { Name = name, Position = position };
        var model = new MeshInstance3D { Name = "Model" };
        var gruntModel = new Node3D { Name = "GruntModel" };
        var rig = new Node3D { Name = "Rig" };
        var skeleton = new Skeleton3D { Name = "Skeleton3D" };
        foreach (var bone in new[] { "mixamorig_Spine", "mixamorig_Spine1", "mixamorig_Spine2", "mixamorig_Leg_Left",
                     "mixamorig_Leg_Right", "mixamorig_Foot_Left", "mixamorig_Shoulder_Left" })
            skeleton.AddBone(bone);
        skeleton.AddChild(new PhysicalBone3D { Name = "Physical Bone Pelvis" });
        var mesh = new MeshInstance3D { Name = "CharacterMesh0" };
        mesh.SetSurfaceOverrideMaterial(0, new StandardMaterial3D());
        rig.AddChild(skeleton);
        gruntModel.AddChild(new AnimationPlayer { Name = "AnimationPlayer" });
        gruntModel.AddChild(rig);
        model.AddChild(mesh);
        model.AddChild(gruntModel);
        grunt.AddChild(model);
        grunt.AddChild(new WeaponInventory { Name = "WeaponInventory" });
        return grunt;
    }
}
