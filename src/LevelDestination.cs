/*
 * Godot resource pairing a map name with a display name, both inspector-editable and empty by
 * default.
 */
using Godot;

[GlobalClass]
public partial class LevelDestination : Resource
{
    [Export]
    public string MapName { get; set; } = string.Empty;

    [Export]
    public string DisplayName { get; set; } = string.Empty;

    /// <summary>
    /// Godot needs a parameterless constructor to create this resource when loading it.
    /// </summary>
    public LevelDestination()
    {
    }
}
