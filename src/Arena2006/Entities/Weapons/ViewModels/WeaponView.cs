using Godot;

namespace Arena2006.Entities.Weapons.ViewModels;

/// <summary>
/// Root of a weapon's view-model subtree.
/// </summary>
public partial class WeaponView : Node3D
{
}
