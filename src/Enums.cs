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

/// <summary>
/// Values 0 to 6 line up with AllTowers and AllProjectiles.
/// </summary>
public enum projectileType
{
    gun,
    chiller,
    radar,
    rockey,
    mine,
    fridge,
    artillery
}

/// <summary>
/// The values are the numbers that EnemyScript and UnitScript switch on and the Animator layers:
/// 1 explodes on death, 4 splits, 6 calls insects when hit.
/// </summary>
public enum enemyType
{
    usual,
    armored,
    veryfast,
    bomb,
    boss,
    Rainer = 6
}

public enum Tag
{
    Enemy,
    Unit
}

public enum results
{
    lose,
    win
}
