/// <summary>
/// Declares an empty interface that asks implementers for no members.
/// </summary>
public interface IReplicatedEntity
{
}
