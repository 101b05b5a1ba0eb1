using Godot;

namespace Arena2006.Entities.Weapons;

public partial class WeaponDefinition : Resource
{
    /// <summary>Model shown in the bearer's weapon slot; may be null.</summary>
    [Export] public PackedScene ModelScene { get; set; }
}
