using Arena2006.Entities.Weapons;
using Godot;

// Builds nodes as the game's scenes would, for the tests.
static class TestScenes
{
    public static SceneTree Tree()
    {
        var tree = EngineHost.CreateTree(new Vector2(1920, 1080));
        tree.CurrentScene = tree.Root;
        tree.SetEditedSceneRoot(null); // the game runs, not the editor
        return tree;
    }

    // A grunt with the child nodes its NodePaths and GetNode calls name, as grunt.tscn holds them.
    public static GruntEnemy Grunt(Vector3 position = default)
    {
        var grunt = new GruntEnemy { Name = "Grunt", Position = position };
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
