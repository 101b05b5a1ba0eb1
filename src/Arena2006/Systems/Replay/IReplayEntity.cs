/*
 * Declares an empty interface that asks implementers for no members.
 */
namespace Arena2006.Systems.Replay;

public interface IReplayEntity
{
}
