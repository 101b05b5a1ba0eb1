/// <summary>
/// Each wave owns one context, created with it and never replaced.
/// </summary>
public class SurvivalWave
{
    public SurvivalWaveContext Ctx { get; } = new();
}
