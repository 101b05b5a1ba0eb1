/// <summary>
/// Base of the game modes GameModeManager can run.
/// </summary>
public class GameMode
{
    public TeamStructure TeamStructure { get; protected set; }
}
