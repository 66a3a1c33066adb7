public enum ProjectileType
{
    USUALLY_PROJECTILE,
}

/// <summary>
/// The numeric values matter: UnitScript treats type 1 as self-destruct, and type 4 (split) has no
/// name here.
/// </summary>
public enum EnemyType
{   
    USUALLY_ENEMY,
    SUICIDE_DEATH_ENEMY,
}

/// <summary>
/// The order of members fixes the 0, 1, 2 values read by SearchPersonTarget: 0 ground, 1 air, 2
/// both.
/// </summary>
public enum AirAttackingType
{
    NoAttacking,
    OnlyAttacking,
    AllAttacking
}

public enum ScanningType
{
    NoAttacking,
    OnlyAttacking,
    AllAttacking
}

public enum TowerType
{
    Gunner,
    Chiller,
    Watcher,
    Rockey,
    Mine,
    Fridge,
    Artillery
}

public enum TeamType
{
    European,
    America,
    Asia
}
