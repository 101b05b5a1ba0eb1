/*
 * Exercises the controller look path and AimAssistSystem.ProcessLookDelta against grunts, bare
 * enemies and other players placed in a 1920×1080 scene. Arena resets the shared static input
 * state, then builds a tree holding InputSettings, a GameModeManager with the chosen mode, and a
 * player whose camera sits 1.6 up. Tests either step frames and read the resulting rotations or
 * screen offset, or call ProcessLookDelta once on a fresh AimAssistSystem and compare its output
 * with Stick, where an unchanged Stick means no assist was applied.
 */
using Godot;
using Xunit;

public class AimAssistTests
{
    // A look delta in rotation terms (turn right, pitch up): toward a grunt ahead, slightly right,
    // whose aim point sits above the camera.
    static readonly Vector2 Stick = new(-0.6f, 0.6f);

    /// <summary>
    /// InputDeviceTracker, GameplayInputGate and Input are static, so an earlier test's state would
    /// leak in; the key event puts the tracker on keyboard, leaving controller-only behaviour off
    /// until a test sends a joypad event.
    /// </summary>
    static (SceneTree Tree, PlayerCharacter Player, Camera3D Camera) Arena(GameMode mode = null)
    {
        InputDeviceTracker.ProcessInputEvent(new InputEventKey());
        GameplayInputGate.IsBlocked = false;
        foreach (var action in new[] { "look_left", "look_right", "look_up", "look_down", "aim" })
            Input.ActionRelease(action);
        var tree = EngineHost.CreateTree(new Vector2(1920, 1080));
        tree.Root.AddChild(new InputSettings());
        tree.Root.AddChild(new GameModeManager { ActiveMode = mode ?? new GameMode() });
        var player = new PlayerCharacter();
        var camera = new Camera3D { Position = new Vector3(0, 1.6f, 0) };
        player.AddChild(camera);
        tree.Root.AddChild(player);
        return (tree, player, camera);
    }

    /// <summary>
    /// Grunts stand on y = 0; with the camera facing Godot's default −Z, negative z is in front of
    /// it and positive z behind it.
    /// </summary>
    static GruntEnemy Grunt(SceneTree tree, float x, float z)
    {
        var grunt = TestScenes.Grunt(new Vector3(x, 0, z));
        tree.Root.AddChild(grunt);
        return grunt;
    }

    static AimAssistSystem Assist(Camera3D camera, Node3D player)
    {
        var assist = new AimAssistSystem();
        assist.Initialize(camera, player);
        return assist;
    }

    /// <summary>
    /// Only a controller with the gate open should turn: looking right gives a negative body yaw
    /// and looking up a positive camera pitch.
    /// </summary>
    [Theory]
    [InlineData(true, false, true)]
    [InlineData(false, false, false)]
    [InlineData(true, true, false)]
    public void ControllerLookTurnsBodyAndCamera(bool controller, bool blocked, bool turns)
    {
        var (tree, player, camera) = Arena();
        if (controller)
            InputDeviceTracker.ProcessInputEvent(new InputEventJoypadButton());
        GameplayInputGate.IsBlocked = blocked;
        Input.ActionPress("look_right", 0.5f);
        Input.ActionPress("look_up", 0.5f);

        tree.Step(1 / 60.0);

        Assert.Equal(turns, player.Rotation.Y < 0f);
        Assert.Equal(turns, camera.Rotation.X > 0f);
        GameplayInputGate.IsBlocked = false;
    }

    [Fact]
    public void HeldAimDrawsANearlyCentredEnemyTowardTheCentre()
    {
        var (tree, _, camera) = Arena();
        // A bare enemy: frames are stepped, and this test is about the player's side.
        var enemy = new BaseEnemy { Position = new Vector3(0.4f, -0.3f, -10f) };
        tree.Root.AddChild(enemy);
        InputDeviceTracker.ProcessInputEvent(new InputEventJoypadButton());
        Input.ActionPress("aim");
        // Pixel distance from the screen centre (960, 540) to a point 2.07 above the enemy, the
        // same aim height the next test builds as 0.9 + 1.8 × 0.65.
        float Off() => (camera.UnprojectPosition(enemy.GlobalPosition + Vector3.Up * 2.07f) - new Vector2(960, 540)).Length();
        float before = Off();

        for (int i = 0; i < 30; i++)
            tree.Step(1 / 60.0);

        Assert.True(Off() < before);
        Input.ActionRelease("aim");
    }

    [Fact]
    public void StickTowardGruntIsSlowedAndPulled()
    {
        var (tree, player, camera) = Arena();
        var grunt = Grunt(tree, 0.5f, -10f);

        var screen = camera.UnprojectPosition(grunt.GlobalPosition + Vector3.Up * (0.9f + 1.8f * 0.65f));
        var offset = new Vector2(screen.X / 960f - 1f, screen.Y / 540f - 1f);
        float angle = offset.Length();
        // A slowdown scales Stick down by up to 60% as the angle falls from 0.16 to 0, and a pull
        // along −offset grows as it falls below 0.10; at angle 0.05 the scale is 1 − 0.6 × 0.6875
        // = 0.5875 and the pull is 0.5 × 0.8485 × 0.175 ≈ 0.074. Screen Y grows downward, so
        // subtracting the offset turns toward the target in Stick's rotation terms.
        var expected = Stick * (1f - 0.6f * (1f - angle / 0.16f))
            - offset.Normalized() * (1f - angle / 0.10f) * Stick.Length() * 0.5f * 0.35f;

        var result = Assist(camera, player).ProcessLookDelta(Stick, 1 / 60f, false);
        Assert.Equal(expected.X, result.X, 4);
        Assert.Equal(expected.Y, result.Y, 4);
    }

    /// <summary>
    /// Each row removes one condition for a target; in every case the returned delta must equal
    /// Stick exactly.
    /// </summary>
    [Theory]
    [InlineData(0.5f, -10f, "dead")]
    [InlineData(0.5f, -10f, "dormant")]
    [InlineData(3.5f, -70f, "")] // out of range
    [InlineData(0.5f, 10f, "")] // behind the camera
    [InlineData(5f, -10f, "")] // outside the slowdown radius
    public void StickPassesUnchangedWithoutAValidTarget(float x, float z, string state)
    {
        var (tree, player, camera) = Arena();
        var grunt = Grunt(tree, x, z);
        if (state == "dead")
            grunt.ApplyDamage(1000, 1, WeaponType.Rifle);
        if (state == "dormant")
            grunt.SetSpawnEnabled(false);

        Assert.Equal(Stick, Assist(camera, player).ProcessLookDelta(Stick, 1 / 60f, true));
    }

    [Theory]
    [InlineData(true, false)]
    [InlineData(false, true)]
    public void PlayerOnLocalTeamIsNoTargetOutsideFreeForAll(bool teamMode, bool targeted)
    {
        // With both players put on team 0, the other player must leave the stick alone under
        // SurvivalMode but change it under the plain GameMode.
        var (tree, player, camera) = Arena(teamMode ? new SurvivalMode() : new GameMode());
        var other = new PlayerCharacter { Position = new Vector3(0.5f, 0, -10f) };
        other.SetMultiplayerAuthority(2);
        tree.Root.AddChild(other);
        GameModeManager.Instance.SetTeamForPlayer(1, 0);
        GameModeManager.Instance.SetTeamForPlayer(2, 0);

        Assert.Equal(targeted, Assist(camera, player).ProcessLookDelta(Stick, 1 / 60f, false) != Stick);
    }

    /// <summary>
    /// With the rival dormant the right-hand grunt is taken, so an up-only stick gains negative X;
    /// waking the rival does not move this assist off it, while a fresh assist pulls left, toward
    /// the rival.
    /// </summary>
    [Fact]
    public void CurrentTargetKeepsItsPlaceAgainstASlightlyBetterRival()
    {
        var (tree, player, camera) = Arena();
        Grunt(tree, 0.5f, -10f);
        var rival = Grunt(tree, -0.3f, -10f);
        var up = new Vector2(0, 0.6f);
        var assist = Assist(camera, player);

        rival.SetSpawnEnabled(false);
        Assert.True(assist.ProcessLookDelta(up, 1 / 60f, false).X < 0f);
        rival.SetSpawnEnabled(true);
        Assert.True(assist.ProcessLookDelta(up, 1 / 60f, false).X < 0f);
        Assert.True(Assist(camera, player).ProcessLookDelta(up, 1 / 60f, false).X > 0f);
    }
}
