/*
 * Damage kinds; BaseEnemy reports every ApplyDamage hit as WEAPON.
 */
namespace Arena2006.Networking;

public enum ENUM_DAMAGE_TYPE
{
    GENERIC,
    WEAPON,
}
