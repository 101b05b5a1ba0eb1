/// <summary>
/// Seven enemy voice occasions; Contact is value 0 and the default.
/// </summary>
public enum EnemyVoiceEvent
{
    Contact,
    FirstShot,
    LostSight,
    Reload,
    Hurt,
    Death,
    Idle,
}
