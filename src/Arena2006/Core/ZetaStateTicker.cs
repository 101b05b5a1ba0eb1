using Godot;

namespace Arena2006.Core;

/// <summary>
/// Presentation ticker that entities hand themselves to when they come back into play.
/// This build drives no presentation state, so Play has nothing to start.
/// </summary>
public static class ZetaStateTicker
{
    public static void Play(Node node)
    {
    }
}
