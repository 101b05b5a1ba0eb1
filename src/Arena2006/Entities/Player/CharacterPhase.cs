/*
 * Two character phases; AIInputState carries one as an int Phase.
 */
namespace Arena2006.Entities.Player;

public enum CharacterPhase
{
    Grounded,
    Airborne,
}
