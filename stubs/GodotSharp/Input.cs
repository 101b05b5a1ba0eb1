// Stand-in for the Godot engine, not the real GodotSharp: input events, Input, InputMap and the
// window focus that DisplayServer reports.
using System.Collections.Generic;

namespace Godot;

public partial class InputEvent : Resource
{
    public int Device { get; set; }
}

public partial class InputEventKey : InputEvent
{
}

public partial class InputEventMouseButton : InputEvent
{
}

public partial class InputEventMouseMotion : InputEvent
{
    public Vector2 Relative { get; set; }
}

public partial class InputEventJoypadButton : InputEvent
{
}

public partial class InputEventJoypadMotion : InputEvent
{
    public float AxisValue { get; set; }
}

public static partial class Input
{
    private static readonly Dictionary<string, float> _actions = new();
    internal static readonly Dictionary<int, string> JoyNames = new();

    public static void ActionPress(StringName action, float strength = 1f) => _actions[action] = strength;

    public static void ActionRelease(StringName action) => _actions.Remove(action);

    public static bool IsActionPressed(StringName action, bool exactMatch = false) => _actions.ContainsKey(action);

    public static float GetActionStrength(StringName action, bool exactMatch = false) => _actions.GetValueOrDefault(action);

    /// <summary>
    /// Unlike Godot, this stub ignores the deadzone and does not limit the vector's length to 1.
    /// </summary>
    public static Vector2 GetVector(StringName negativeX, StringName positiveX, StringName negativeY, StringName positiveY, float deadzone = -1f)
        => new(GetActionStrength(positiveX) - GetActionStrength(negativeX), GetActionStrength(positiveY) - GetActionStrength(negativeY));

    public static string GetJoyName(int device) => JoyNames.GetValueOrDefault(device, string.Empty);

    // Events reach the InputMap's actions only through the engine's event bindings, which the
    // stand-in does not model; actions are pressed with ActionPress.
    public static void ParseInputEvent(InputEvent @event) { }
}

public static partial class InputMap
{
    private static readonly HashSet<string> _actions = new();

    /// <summary>
    /// The deadzone is dropped, and adding an existing action again is silent, where Godot reports
    /// an error.
    /// </summary>
    public static void AddAction(StringName action, float deadzone = 0.5f) => _actions.Add(action);

    public static bool HasAction(StringName action) => _actions.Contains(action);
}

public static partial class DisplayServer
{
    internal static bool Focused = true;

    public static bool WindowIsFocused(int windowId = 0) => Focused;
}
