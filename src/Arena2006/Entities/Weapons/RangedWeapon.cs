/*
 * Declares an empty class with no fields, properties or methods.
 */
namespace Arena2006.Entities.Weapons;

public class RangedWeapon
{
}
