/*
 * Declares an empty class that carries no state and no behavior.
 */
namespace Arena2006.Combat;

public class CombatTimerState
{
}
