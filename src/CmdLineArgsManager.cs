using System.Linq;
using Godot;

public static class CmdLineArgsManager
{
    /// <summary>
    /// True when the game was started with the user argument --combat-debug (after "--").
    /// </summary>
    public static bool IsCombatDebugLoggingEnabled()
    {
        return OS.GetCmdlineUserArgs().Contains("--combat-debug");
    }
}
