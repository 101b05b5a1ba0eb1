/// <summary>
/// Controller families; Unknown is value 0, so it is the default.
/// </summary>
public enum ControllerType
{
    Unknown,
    Xbox,
    PlayStation,
    Switch,
}
