/// <summary>
/// Super weapon kinds; NONE is minus one, so TSAR starts at zero and each later kind is one higher.
/// </summary>
public enum SuperWeaponTypes {
    NONE = -1,
    TSAR,
    STEALTHBOMBER,
    COBALT,
    IRONDOME,
    INFILTRATORS,
    SATELLITE,
    HYPERSONIC,
    EMP,
    TRIDENT,
    DIRTYROCKET,
    SILOROCKET,
    ARSENALTHROWER,
}
