using Arena2006.Entities.Weapons;

/// <summary>
/// Players hold out together against waves of grunts that grow stronger each wave.
/// </summary>
public class SurvivalMode : GameMode
{
    public bool IsRoundActive { get; set; }
    public int CurrentWave { get; set; }

    public SurvivalMode()
    {
        // All survivors fight on one side.
        TeamStructure = TeamStructure.Teams;
    }

    /// <summary>
    /// Rifles for waves 1–2, SMGs for waves 3–5, shotguns from wave 6 on.
    /// </summary>
    public static WeaponType GetGruntWeaponForWave(int wave)
    {
        if (wave <= 2)
            return WeaponType.Rifle;
        if (wave <= 5)
            return WeaponType.Smg;
        return WeaponType.Shotgun;
    }

    public static void ApplyGruntWaveLoadout(WeaponInventory inventory, int wave)
    {
        if (inventory == null)
            return;

        inventory.EquippedWeapon = GetGruntWeaponForWave(wave);
    }
}
