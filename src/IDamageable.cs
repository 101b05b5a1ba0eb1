/// <summary>
/// Anything weapons can hurt: players and enemies.
/// </summary>
public interface IDamageable
{
    bool IsDead { get; }

    void ApplyDamage(int amount, long instigatorPeerId, WeaponType weaponType);
}
