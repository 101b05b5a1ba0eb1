/*
 * Holds the aim-assist switches and strengths as an autoload node. The static Instance points to
 * that node while it is in the tree.
 */
using Godot;

/// <summary>
/// Player input preferences (autoload). The aim assist reads its settings from here.
/// </summary>
public partial class InputSettings : Node
{
    public static InputSettings Instance { get; private set; }

    [Export] public bool AimSlowdownEnabled { get; set; } = true;
    /// <summary>
    /// Each strength is edited in the inspector from 0 to 1 in 0.01 steps.
    /// </summary>
    [Export(PropertyHint.Range, "0,1,0.01")] public float AimSlowdownStrength { get; set; } = 0.6f;
    [Export] public bool AimRotationEnabled { get; set; } = true;
    [Export(PropertyHint.Range, "0,1,0.01")] public float AimRotationStrength { get; set; } = 0.35f;
    [Export] public bool AimStickyEnabled { get; set; } = true;
    [Export(PropertyHint.Range, "0,1,0.01")] public float AimStickyStrength { get; set; } = 0.5f;

    public override void _EnterTree()
    {
        Instance = this;
    }

    public override void _ExitTree()
    {
        // Cleared only if this node is still Instance, so a newer node stays registered.
        if (Instance == this)
            Instance = null;
    }
}
