/*
 * Ability identifiers; None is -1 so it stays apart from Laser at 0.
 */
namespace Pelsara.Galaga.Gameplay.Abilities
{
    public enum AbilityType
    {
        None = -1,
        Laser,
        Shield,
        ThreeCannons,
        FiveCannons,
        CoinDoubler,
        MainMagnet,
        /// <summary>
        /// SAMagnet jumps to 10, so JumboShot follows as 11 and RamShield ends at 25, and no member
        /// has 6 to 9.
        /// </summary>
        SAMagnet = 10,
        JumboShot,
        Ghost,
        Mines,
        PiercingBullets,
        PlasmaBarrier,
        ExplosiveShot,
        RicochetBullets,
        TwinZapper,
        Trail,
        TwinLaser,
        MissileBarrage,
        CircleBarrage,
        Spreadshot,
        Turret,
        RamShield,
        /// <summary>
        /// FireRate sits at 100, well apart from the other abilities.
        /// </summary>
        FireRate = 100
    }
}
