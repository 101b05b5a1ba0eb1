namespace Arena2006.Entities.Enemy.Behaviors;

/// <summary>
/// Equipment role of a grunt: Normal carries the standard loadout, Chaser the chain gun.
/// </summary>
public enum EnemyRole
{
    Normal,
    Chaser,
}
