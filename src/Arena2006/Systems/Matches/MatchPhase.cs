/*
 * Byte-backed match phases, stored in each MatchStateSnapshot's Phase field.
 */
namespace Arena2006.Systems.Matches;

public enum MatchPhase : byte
{
    Waiting,
    InProgress,
    Ended,
}
