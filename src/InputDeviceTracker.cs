/*
 * Classifies each input event as keyboard/mouse or controller, keeps the latest result and
 * controller brand in static state, and raises DeviceChanged when the device type flips.
 * ShouldProcessControllerInput combines that state with window focus.
 */
using Godot;
using System;

public static class InputDeviceTracker
{
    private const float JoypadDeadzone = 0.2f;
    /// <summary>
    /// Compared against squared motion, so a (0.6, 0.6) move has squared length 0.72 and is
    /// ignored.
    /// </summary>
    private const float MouseMotionThreshold = 1f;

    public static event Action<InputDeviceType> DeviceChanged;

    public static InputDeviceType CurrentDevice { get; private set; }
    public static ControllerType CurrentControllerType { get; private set; }
    /// <summary>
    /// False only when window 0 is unfocused and the last classified event came from a controller.
    /// </summary>
    public static bool ShouldProcessControllerInput
        => DisplayServer.WindowIsFocused(0) || CurrentDevice != InputDeviceType.Controller;

    public static void ProcessInputEvent(InputEvent @event)
    {
        var old = CurrentDevice;

        switch (@event)
        {
            case InputEventKey:
            case InputEventMouseButton:
                SwitchToKeyboardMouse();
                break;
            case InputEventMouseMotion mouseMotion when mouseMotion.Relative.LengthSquared() > MouseMotionThreshold:
                SwitchToKeyboardMouse();
                break;
            case InputEventJoypadButton joypadButton:
                SwitchToController(joypadButton.Device);
                break;
            // Axis values within ±0.2, such as 0.15 from stick drift, leave the device unchanged,
            // while any joypad button event switches at once.
            case InputEventJoypadMotion joypadMotion when Mathf.Abs(joypadMotion.AxisValue) > JoypadDeadzone:
                SwitchToController(joypadMotion.Device);
                break;
        }

        // Fires only on a type change, so swapping between controllers of different brands updates
        // CurrentControllerType silently.
        if (old != CurrentDevice)
            DeviceChanged?.Invoke(CurrentDevice);
    }

    public static bool IsController => CurrentDevice == InputDeviceType.Controller;
    public static bool IsKeyboardMouse => CurrentDevice == InputDeviceType.KeyboardMouse;

    private static void SwitchToKeyboardMouse()
    {
        CurrentDevice = InputDeviceType.KeyboardMouse;
    }

    private static void SwitchToController(int deviceId)
    {
        CurrentDevice = InputDeviceType.Controller;
        CurrentControllerType = DetectControllerType(deviceId);
    }

    private static ControllerType DetectControllerType(int deviceId)
    {
        var joyName = Input.GetJoyName(deviceId).ToLowerInvariant();
        // Tests run in order, so a name holding both "xbox" and "switch" resolves to Xbox, and a
        // name matching none gives Unknown.
        if (joyName.Contains("xbox") || joyName.Contains("xinput")) return ControllerType.Xbox;
        if (joyName.Contains("playstation") || joyName.Contains("dualshock") || joyName.Contains("dualsense") || joyName.Contains("ps4") || joyName.Contains("ps5")) return ControllerType.PlayStation;
        if (joyName.Contains("switch") || joyName.Contains("nintendo") || joyName.Contains("pro controller")) return ControllerType.Switch;
        return ControllerType.Unknown;
    }
}
