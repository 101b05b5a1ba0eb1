/// <summary>
/// Game state an enemy consults; SurvivalWave is set only while a survival wave runs.
/// </summary>
public class GameManager
{
    public SurvivalWave SurvivalWave { get; set; }
}
