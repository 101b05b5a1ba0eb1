using System;
using Godot;

/// <summary>
/// One stage of a survival wave, with the color its grunts wear.
/// </summary>
public class SurvivalPhase
{
    public int Index { get; set; }
    public int MaxIndex { get; set; }
    public Color PhaseColor { get; set; }
    /// <summary>When set, gives the grunt base color instead of PhaseColor.</summary>
    public Func<Color> BaseColor { get; set; }

    public bool IsMaxPhase() => Index >= MaxIndex;
}
