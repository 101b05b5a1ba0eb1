/// <summary>
/// While blocked (menus, chat), gameplay input is not processed.
/// </summary>
public static class GameplayInputGate
{
    public static bool IsBlocked { get; set; }
}
