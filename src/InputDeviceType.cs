/// <summary>
/// KeyboardMouse comes first, so the tracker starts on keyboard and mouse.
/// </summary>
public enum InputDeviceType
{
    KeyboardMouse,
    Controller,
}
