using Godot;

namespace Arena2006.Entities.Weapons;

/// <summary>
/// The weapon a character carries.
/// </summary>
public partial class WeaponInventory : Node
{
    public WeaponType EquippedWeapon { get; set; } = WeaponType.None;
    /// <summary>Set once its bearer died, so no reload starts; cleared for the next round.</summary>
    public bool ReloadsInhibited { get; private set; }

    public void InhibitReloads()
    {
        ReloadsInhibited = true;
    }

    /// <summary>
    /// Readies the inventory for a new life. The equipped weapon stays, since the wave loadout is
    /// applied before the revive.
    /// </summary>
    public void ResetForNewRound()
    {
        ReloadsInhibited = false;
    }
}
