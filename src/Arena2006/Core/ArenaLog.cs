using Godot;

namespace Arena2006.Core;

/// <summary>
/// Free-form diagnostic lines.
/// </summary>
public static class ArenaLog
{
    public static void Write(string message)
    {
        GD.Print(message);
    }
}
