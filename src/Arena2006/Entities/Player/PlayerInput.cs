namespace Arena2006.Entities.Player;

public static class PlayerInput
{
    /// <summary>
    /// Tilts the local first-person camera toward a body centre at headY. This build has no
    /// first-person death camera, so there is nothing to tilt.
    /// </summary>
    public static void TiltToBodyCenter(float headY)
    {
    }
}
