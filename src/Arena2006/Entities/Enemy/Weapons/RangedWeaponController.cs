using Godot;

namespace Arena2006.Entities.Enemy.Weapons;

/// <summary>
/// Fires an enemy's ranged weapon. UseWeapons off keeps it from firing.
/// </summary>
public partial class RangedWeaponController : Node
{
    public bool UseWeapons { get; set; } = true;
    public bool FireHeld { get; set; }

    public void ReleaseFire()
    {
        FireHeld = false;
    }
}
