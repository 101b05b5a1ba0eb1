namespace Arena2006.Systems.Matches;

/// <summary>
/// Match-wide state at one tick, as a replay checkpoint stores it.
/// </summary>
public struct MatchStateSnapshot
{
    public MatchPhase Phase;
    public GameModePhaseType GameModePhase;
    public float PhaseTimeRemaining;
    public int RoundNumber;
    public int ServerTick;
    public int WinningTeam;
    public bool WeaponsEnabled;
    public int[] TeamScores;
    public string ModeId;
    public ObjectiveState Objective;
    public int RoundsToWin;
}
