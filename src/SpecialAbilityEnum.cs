/// <summary>
/// The special abilities a soldier class can carry, and the weapon types that code tells apart.
/// BasicShoot.weaponType is an int (the animator's WeaponType), so weapon types are int constants.
/// </summary>
public class SpecialAbilityEnum
{
    public enum SpecialAbility
    {
        AMMO_BOX,
        MEDKIT,
        FIRST_AID,
        DEPLOYABLE_SANDBAGS,
        MORTAR_STRIKE,
        STRAFING_RUN,
        BOMBING_RUN,
        KAMAKAZI,
        V2_ROCKET,
        P17_DIVE_BOMBING
    }

    public static class WeaponType
    {
        /// <summary>A weapon that fires rockets or shells (BasicShoot.rocketPrefab) and can damage tanks.</summary>
        public const int TANK_SHELL = 6;
    }
}
