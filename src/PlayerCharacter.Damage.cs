/*
 * Gives PlayerCharacter its damage handling. Health is clamped at 0, the character counts as dead
 * at 0 or below, and hits taken after death are ignored.
 */
using Godot;

public partial class PlayerCharacter
{
    public bool IsDead => _health <= 0;

    public override void _EnterTree()
    {
        AddToGroup("players");
    }

    public int get_health() => _health;

    /// <summary>The character tracks no armor, so this is always 0.</summary>
    public int get_armor() => 0;

    public void ApplyDamage(int amount, long instigatorPeerId, WeaponType weaponType)
    {
        if (IsDead)
            return;

        _health = Mathf.Max(_health - amount, 0);
        // The weapon type is stored as its int value; for example, Shotgun is stored as 4.
        _last_hit_weapon_type = (int)weaponType;
    }

    public void RecordRagdollImpulse(Vector3 hitDirection, int amount)
    {
        _pending_ragdoll_impulse = hitDirection * amount;
    }
}
