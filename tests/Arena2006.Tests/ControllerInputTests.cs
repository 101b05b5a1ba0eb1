/*
 * Exercises InputDeviceTracker and the ControllerInputManager singleton by pushing input events
 * through a focused 1920×1080 tree. Setup frees any manager left by an earlier test, opens the
 * gate, registers and releases fire, jump and aim, then adds a new manager and pushes a key event
 * so each test starts on keyboard and mouse. Tests check the device switch thresholds, the change
 * event, pad brand detection by joypad name, release of actions on focus loss, and that only one
 * manager survives.
 */
using Godot;
using Xunit;

public class ControllerInputTests
{
    static readonly string[] Actions = { "fire", "jump", "aim" };

    static (SceneTree, ControllerInputManager) Setup()
    {
        // Instance is static; a manager from an earlier test would otherwise stay registered and
        // the new one would count as a duplicate.
        ControllerInputManager.Instance?.Free();
        GameplayInputGate.IsBlocked = false;
        foreach (var a in Actions) { InputMap.AddAction(a); Input.ActionRelease(a); }
        var tree = EngineHost.CreateTree(new Vector2(1920, 1080));
        tree.SetWindowFocus(true);
        var manager = new ControllerInputManager();
        tree.Root.AddChild(manager);
        tree.PushInput(new InputEventKey());
        return (tree, manager);
    }

    static InputEvent Stick(int device, float value) => new InputEventJoypadMotion { Device = device, AxisValue = value };

    [Fact]
    public void TrackerFollowsDeviceKindAndPadBrand()
    {
        var (tree, _) = Setup();
        EngineHost.ConnectJoypad(0, "Xbox Wireless Controller");
        EngineHost.ConnectJoypad(1, "DualSense Wireless Controller");
        var changes = new List<InputDeviceType>();
        Action<InputDeviceType> onChange = changes.Add;
        InputDeviceTracker.DeviceChanged += onChange;

        tree.PushInput(new InputEventKey());
        tree.PushInput(new InputEventMouseMotion { Relative = new Vector2(0.5f, 0) });
        // A 0.1 axis does not switch to the controller and 0.6 does; with DeviceRules, the
        // threshold lies between 0.2 and 0.3 in magnitude.
        tree.PushInput(Stick(0, 0.1f));
        Assert.True(InputDeviceTracker.IsKeyboardMouse);
        tree.PushInput(Stick(0, 0.6f));
        Assert.Equal(ControllerType.Xbox, InputDeviceTracker.CurrentControllerType);
        tree.PushInput(new InputEventJoypadButton { Device = 1 });
        Assert.Equal(ControllerType.PlayStation, InputDeviceTracker.CurrentControllerType);

        InputDeviceTracker.DeviceChanged -= onChange;
        // The change from an Xbox pad to a PlayStation pad raises no DeviceChanged; only the
        // switch to Controller does.
        Assert.Equal(new[] { InputDeviceType.Controller }, changes);
    }

    [Fact]
    public void ManagerReleasesControllerActionsWhileUnfocusedAndStaysSingle()
    {
        var (tree, manager) = Setup();
        tree.Paused = true;
        Input.ActionPress("fire");
        tree.SetWindowFocus(false);
        Assert.False(Input.IsActionPressed("fire"));

        Input.ActionPress("fire");
        // While unfocused, a joypad event is consumed and releases the action, but a key event is
        // left unhandled.
        tree.PushInput(new InputEventJoypadButton());
        Assert.False(Input.IsActionPressed("fire"));
        Assert.True(tree.Root.IsInputHandled());
        tree.PushInput(new InputEventKey());
        Assert.False(tree.Root.IsInputHandled());

        var log = new StringWriter();
        var stdout = Console.Out;
        Console.SetOut(log);
        var second = new ControllerInputManager();
        tree.Root.AddChild(second);
        // Console.Out is restored before asserting, so a failed assert cannot leave output
        // captured.
        Console.SetOut(stdout);
        Assert.Equal("WARN controller_input_manager_duplicate", log.ToString().Trim());
        // The duplicate is checked only after a frame, so it need not be gone during AddChild
        // itself.
        tree.Step(0.016);
        Assert.False(GodotObject.IsInstanceValid(second));
        Assert.Same(manager, ControllerInputManager.Instance);
    }

    [Fact]
    public void DeviceRules()
    {
        var (tree, manager) = Setup();
        tree.PushInput(Stick(0, -0.2f));
        Assert.False(manager.is_controller_active());
        tree.PushInput(Stick(0, -0.3f));
        Assert.True(manager.IsControllerActive);
        // A mouse motion of length 1 must not take the device back from the controller.
        tree.PushInput(new InputEventMouseMotion { Relative = new Vector2(1, 0) });
        Assert.True(manager.is_controller_active());
        tree.SetWindowFocus(false);
        Assert.False(manager.should_process_controller_input());
        tree.PushInput(new InputEventMouseMotion { Relative = new Vector2(0.8f, 0.8f) });
        Assert.True(manager.ShouldProcessControllerInput);
        tree.PushInput(new InputEventMouseButton());
        Assert.True(InputDeviceTracker.IsKeyboardMouse);
        GameplayInputGate.IsBlocked = true;
        Assert.False(manager.should_process_gameplay_input());
    }

    [Theory]
    [InlineData("XInput Gamepad", "Xbox")]
    [InlineData("PS4 Controller", "PlayStation")]
    [InlineData("Sony DualShock 4", "PlayStation")]
    [InlineData("Nintendo Switch Pro Controller", "Switch")]
    [InlineData("Generic USB Joystick", "Unknown")]
    public void PadBrandFromName(string name, string kind)
    {
        var (tree, manager) = Setup();
        EngineHost.ConnectJoypad(7, name);
        tree.PushInput(new InputEventJoypadButton { Device = 7 });
        Assert.Equal(kind, manager.ControllerKind);
    }
}
