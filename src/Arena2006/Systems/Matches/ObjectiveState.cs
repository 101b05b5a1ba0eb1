namespace Arena2006.Systems.Matches;

/// <summary>
/// State of the match objective, as a replay checkpoint stores it.
/// </summary>
public struct ObjectiveState
{
    public byte Status;
    public float TimeRemaining;
    public int SiteIndex;
}
