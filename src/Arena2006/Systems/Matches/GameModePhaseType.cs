/*
 * Byte-backed game mode phases, stored in MatchStateSnapshot.GameModePhase.
 */
namespace Arena2006.Systems.Matches;

public enum GameModePhaseType : byte
{
    None,
    Preparation,
    Active,
}
