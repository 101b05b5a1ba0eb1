public class SurvivalWaveContext
{
    /// <summary>Null until the wave has entered a phase.</summary>
    public SurvivalPhase SurvivalPhase { get; set; }
}
