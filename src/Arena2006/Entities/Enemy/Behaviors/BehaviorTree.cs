/*
 * Owns one Blackboard, created with the tree; GetBlackboard returns that instance.
 */
namespace Arena2006.Entities.Enemy.Behaviors;

public class BehaviorTree
{
    private readonly Blackboard _blackboard = new();

    public Blackboard GetBlackboard() => _blackboard;
}
