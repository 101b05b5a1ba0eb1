/// <summary>
/// Weapon kinds; None is value 0 and WeaponInventory's starting weapon.
/// </summary>
public enum WeaponType
{
    None,
    Pistol,
    Rifle,
    Smg,
    Shotgun,
}
