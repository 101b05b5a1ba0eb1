/// <summary>
/// Team layouts; FreeForAll is the default, and SurvivalMode selects Teams.
/// </summary>
public enum TeamStructure
{
    FreeForAll,
    Teams,
}
