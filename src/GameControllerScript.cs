/*
 * Builds, when the scene starts, the catalogues of tower, projectile, enemy and unit templates
 * that other scripts read. Tower and Enemy are serializable structs filled by constructor
 * overloads that differ in whether aura, skill or price arguments are given; omitted ones become
 * empty strings or zeros. Each constructor also loads its sprite and its sound or death effect
 * from Resources by path. Awake appends seven towers, seven projectiles, seven enemies and six
 * units, so the enemy and unit lists share most names but differ in side, price and bounty.
 */
using System.Collections.Generic;
using UnityEngine;

[System.Serializable]
public struct Tower
{
    public string name;
    public int team;
    public int type;
    public int price;
    public int level;
    public int skillLevel;

    public float damage;
    public float range;
    public float cooldown;
    public float currCooldown;

    public float experience;

    public float skillCooldown;
    public float currSkillCooldown;

    public Sprite Spr;
    public AudioClip Audio;
    public bool auraTower;
    public string auraName;
    public float auraRate;
    public int airAttacking;
    public int scanning;
    public bool hasActiveSkill;
    public string skillName;
    public string extraTowerInformation;

    /// <summary>
    /// Overload taking both aura (name and rate) and skill (name and cooldown); every overload
    /// starts level and skillLevel at 1 and experience at 0.
    /// </summary>
    public Tower(string name, int team, int type, bool auraTower, string auraName, float auraRate, int airAttacking, int scanning, float damage, float range, float cooldown, int price, bool hasActiveSkill, string skillName, float skillCooldown, string extraTowerInformation, string path, string audio)
    {
        level = 1;
        skillLevel = 1;
        experience = 0;
        this.name = name;
        this.team = team;
        this.type = type;
        this.auraTower = auraTower;
        this.auraName = auraName;
        this.auraRate = auraRate;
        this.airAttacking = airAttacking;
        this.scanning = scanning;
        this.damage = damage;
        this.range = range;
        // cooldown keeps the full value while currCooldown begins at half of it on the next line:
        // Gunner's 0.35 gives a first currCooldown of 0.175.
        currCooldown = this.cooldown = cooldown;
        currCooldown = currCooldown / 2;
        this.price = price;
        this.hasActiveSkill = hasActiveSkill;
        this.skillName = skillName;
        // The skill countdown starts full, not halved: a skill cooldown of 30 starts
        // currSkillCooldown at 30.
        currSkillCooldown = this.skillCooldown = skillCooldown;
        this.extraTowerInformation = extraTowerInformation;
        // Resources.Load returns null when no asset of that type is found at the path, so a wrong
        // path leaves Spr or Audio null rather than throwing.
        Spr = Resources.Load<Sprite>(path);
        Audio = Resources.Load<AudioClip>(audio);
    }

    /// <summary>
    /// Overload with aura but no skill: skillName is empty and both skill cooldowns are 0 whatever
    /// hasActiveSkill says. Watcher, Mine and Fridge are built through this one.
    /// </summary>
    public Tower(string name, int team, int type, bool auraTower, string auraName, float auraRate, int airAttacking, int scanning, float damage, float range, float cooldown, int price, bool hasActiveSkill, string extraTowerInformation, string path, string audio)
    {
        level = 1;
        skillLevel = 1;
        experience = 0;
        this.name = name;
        this.team = team;
        this.type = type;
        this.auraTower = auraTower;
        this.auraName = auraName;
        this.auraRate = auraRate;
        this.airAttacking = airAttacking;
        this.scanning = scanning;
        this.damage = damage;
        this.range = range;
        currCooldown = this.cooldown = cooldown;
        currCooldown = currCooldown / 2;
        this.price = price;
        this.hasActiveSkill = hasActiveSkill;
        this.skillName = "";
        currSkillCooldown = skillCooldown = 0;
        this.extraTowerInformation = extraTowerInformation;
        Spr = Resources.Load<Sprite>(path);
        Audio = Resources.Load<AudioClip>(audio);
    }

    /// <summary>
    /// Overload with skill but no aura: auraName is empty and auraRate 0. It has as many parameters
    /// as the aura-only overload; the fifth argument, a string there and an int here, decides which
    /// is called. Rockey uses it.
    /// </summary>
    public Tower(string name, int team, int type, bool auraTower, int airAttacking, int scanning, float damage, float range, float cooldown, int price, bool hasActiveSkill, string skillName, float skillCooldown, string extraTowerInformation, string path, string audio)
    {
        level = 1;
        skillLevel = 1;
        experience = 0;
        this.name = name;
        this.team = team;
        this.type = type;
        this.auraTower = auraTower;
        this.auraName = "";
        this.auraRate = 0;
        this.airAttacking = airAttacking;
        this.scanning = scanning;
        this.damage = damage;
        this.range = range;
        currCooldown = this.cooldown = cooldown;
        currCooldown = currCooldown / 2;
        this.price = price;
        this.hasActiveSkill = hasActiveSkill;
        this.skillName = skillName;
        currSkillCooldown = this.skillCooldown = skillCooldown;
        this.extraTowerInformation = extraTowerInformation;
        Spr = Resources.Load<Sprite>(path);
        Audio = Resources.Load<AudioClip>(audio);
    }

    /// <summary>
    /// Overload with neither aura nor skill, used by Gunner, Chiller and Artillery.
    /// </summary>
    public Tower(string name, int team, int type, bool auraTower, int airAttacking, int scanning, float damage, float range, float cooldown, int price, bool hasActiveSkill, string extraTowerInformation, string path, string audio)
    {
        level = 1;
        skillLevel = 1;
        experience = 0;
        this.name = name;
        this.team = team;
        this.type = type;
        this.auraTower = auraTower;
        this.auraName = "";
        this.auraRate = 0;
        this.airAttacking = airAttacking;
        this.scanning = scanning;
        this.damage = damage;
        this.range = range;
        currCooldown = this.cooldown = cooldown;
        currCooldown = currCooldown / 2;
        this.price = price;
        this.hasActiveSkill = hasActiveSkill;
        this.skillName = "";
        currSkillCooldown = skillCooldown = 0;
        this.extraTowerInformation = extraTowerInformation;
        Spr = Resources.Load<Sprite>(path);
        Audio = Resources.Load<AudioClip>(audio);
    }
}

/// <summary>
/// A class, unlike Tower, so an entry taken from AllProjectiles is a reference and edits to it
/// change the shared catalogue entry.
/// </summary>
public class TowerProjectile
{
    public float speed;
    public float damage;
    public Sprite Spr;
    public Sprite hitEffect;

    public TowerProjectile(float speed, string spritePath, string effectPath)
    {
        this.speed = speed;
        Spr = Resources.Load<Sprite>(spritePath);
        hitEffect = Resources.Load<Sprite>(effectPath);
    }
}

/// <summary>
/// One struct serves both hostile enemies and the player's units; side holds the Tag value that
/// tells them apart.
/// </summary>
[System.Serializable]
public struct Enemy
{
    public string name;
    public float maxHealth;
    public float health;
    public int type;
    public int side;
    public bool flying;
    public bool targeting;

    public Sprite Spr;
    public Sprite deathEffect;
    public float damage;
    public float damageRate;
    public float currCooldown;
    public bool currTargeting;
    public float damageRange;

    public float speed;
    public float currSpeed;

    public float armor;
    public bool fight;

    public int bounty;
    public int baseDamage;
    public int airAttacking;
    public int scaning;
    public int price;
    public string extraUnitInformation;

    /// <summary>
    /// Overload without price, so price is 0; AllEnemies is built with it. armor starts at 1 and
    /// fight at false, and each working field starts equal to its base field (currCooldown to
    /// damageRate, currSpeed to speed, currTargeting to targeting) so the base value stays beside
    /// the one that changes.
    /// </summary>
    public Enemy(string name, int side, float health, int type, bool flying, bool targeting, int airAttacking, int scaning, float damage, float damageRate, float damageRange, float speed, int bounty, int baseDamage, string extraUnitInformation, string path, string deathEffectPath)
    {
        armor = 1;
        fight = false;
        this.name = name;
        this.side = side;
        maxHealth = this.health = health;
        this.type = type;
        this.flying = flying;
        currTargeting = this.targeting = targeting;
        this.airAttacking = airAttacking;
        this.scaning = scaning;
        this.damage = damage;
        currCooldown = this.damageRate = damageRate;
        this.damageRange = damageRange;
        currSpeed = this.speed = speed;
        this.bounty = bounty;
        this.baseDamage = baseDamage;
        this.price = 0;
        this.extraUnitInformation = extraUnitInformation;
        Spr = Resources.Load<Sprite>(path);
        deathEffect = Resources.Load<Sprite>(deathEffectPath);
    }

    /// <summary>
    /// Same as the overload above but with a price argument placed just before bounty; AllUnits is
    /// built with it.
    /// </summary>
    public Enemy(string name, int side, float health, int type, bool flying, bool targeting, int airAttacking, int scaning, float damage, float damageRate, float damageRange, float speed, int price, int bounty, int baseDamage, string extraUnitInformation, string path, string deathEffectPath)
    {
        armor = 1;
        fight = false;
        this.name = name;
        this.side = side;
        maxHealth = this.health = health;
        this.type = type;
        this.flying = flying;
        currTargeting = this.targeting = targeting;
        this.airAttacking = airAttacking;
        this.scaning = scaning;
        this.damage = damage;
        currCooldown = this.damageRate = damageRate;
        this.damageRange = damageRange;
        currSpeed = this.speed = speed;
        this.bounty = bounty;
        this.baseDamage = baseDamage;
        this.price = price;
        this.extraUnitInformation = extraUnitInformation;
        Spr = Resources.Load<Sprite>(path);
        deathEffect = Resources.Load<Sprite>(deathEffectPath);
    }
}

public class GameControllerScript : MonoBehaviour
{
    public List<Tower> AllTowers = new List<Tower>();
    public List<TowerProjectile> AllProjectiles = new List<TowerProjectile>();
    public List<Enemy> AllEnemies = new List<Enemy>();
    public List<Enemy> AllUnits = new List<Enemy>();

    /// <summary>
    /// Entries are appended with Add, so each list's order is fixed by the order of these calls.
    /// </summary>
    private void Awake()
    {
        // Fourteen arguments select the no-aura, no-skill overload: team 2, airAttacking 2,
        // scanning 0, damage 1.25, range 2, cooldown 0.35, price 10.
        AllTowers.Add(new Tower("Gunner", 2, (int)projectileType.gun, false, 2, 0, 1.25f, 2, 0.35f, 10, false, "Usually machine gun tower, increasing the rate of fire when shooting", "TowerSprites/Gunner", "Sounds/Gunner"));
        AllTowers.Add(new Tower("Chiller", 2, (int)projectileType.chiller, false, 2, 0, 5, 3, 1, 15, false, "Slows down enemy when attack", "TowerSprites/Chiller", "Sounds/Chiller"));
        // Watcher goes through the aura-only overload, so although hasActiveSkill is true its
        // skillName is empty and its skill cooldowns are 0; its range and cooldown are 0 and
        // damage 2.
        AllTowers.Add(new Tower("Watcher", 2, (int)projectileType.radar, true, "WatcherAura", 0.1f, 0, 0, 2, 0, 0, 20, true, "Sees the invisible enemy. After upgrade skill disarmor enemies", "TowerSprites/Watcher", "Sounds/Watcher"));
        // Rockey is the one tower here built with a named skill, RepeatingShot, with a skill
        // cooldown of 30.
        AllTowers.Add(new Tower("Rockey", 2, (int)projectileType.rockey, false, 2, 2, 30, 6, 3, 50, true, "RepeatingShot", 30, "AOE attacks all types of units", "TowerSprites/Rockey", "Sounds/Rockey"));
        AllTowers.Add(new Tower("Mine", 2, (int)projectileType.mine, true, "GetIron", 1, 2, 0, 10, 0, 0, 70, false, "Brings you iron in the size of its attack at the beginning of the wave", "TowerSprites/Mine", "Sounds/Mine"));
        AllTowers.Add(new Tower("Fridge", 2, (int)projectileType.fridge, true, "FridgeAura", 0.1f, 0, 0, 1, 0, 0, 80, false, "Slows down all nearby enemies", "TowerSprites/Fridge", "Sounds/Fridge"));
        AllTowers.Add(new Tower("Artillery", 2, (int)projectileType.artillery, false, 0, 0, 70, 10, 5, 100, false, "AOE attacks flightless enemies", "TowerSprites/Artillery", "Sounds/Artillery"));

        // One projectile per tower, added in the same order as AllTowers; the entries with speed 0
        // and empty paths sit at the positions of Watcher, Mine and Fridge.
        AllProjectiles.Add(new TowerProjectile(12, "", "TowerProjectilesHitEffect/GunnerProjectileHitEffect"));
        AllProjectiles.Add(new TowerProjectile(7, "TowerProjectilesSprites/ChillerProjectile", "TowerProjectilesHitEffect/ChilerProjectileHitEffect"));
        AllProjectiles.Add(new TowerProjectile(0, "", ""));
        AllProjectiles.Add(new TowerProjectile(4, "TowerProjectilesSprites/RockeyProjectile", "TowerProjectilesHitEffect/RockeyProjectileHitEffect"));
        AllProjectiles.Add(new TowerProjectile(0, "", ""));
        AllProjectiles.Add(new TowerProjectile(0, "", ""));
        AllProjectiles.Add(new TowerProjectile(2, "TowerProjectilesSprites/GunProjectile", "TowerProjectilesHitEffect/ArtilleryProjectileHitEffect"));

        // Argument order: name, side, health, type, flying, targeting, airAttacking, scaning,
        // damage, damageRate, damageRange, speed, bounty, baseDamage. Bug: 20 health, speed 3,
        // bounty 7, baseDamage 1.
        AllEnemies.Add(new Enemy("Bug", (int)Tag.Enemy, 20, (int)enemyType.usual, true, true, 2, 0, 2, 0.25f, 0.3f, 3, 7, 1, "Just a small and fast swarm of flying enemies", "EnemiesSprites/Bug/Bug", "EnemiesSprites/Bug/BugDeathEffect"));
        AllEnemies.Add(new Enemy("Ghoul", (int)Tag.Enemy, 40, (int)enemyType.armored, false, true, 0, 0, 6, 1, 0.3f, 1, 12, 1, "Ghouls are radiation-infected people, explode after death", "EnemiesSprites/Ghoul/Ghoul", "EnemiesSprites/Ghoul/GhoulDeathEffect"));
        AllEnemies.Add(new Enemy("Potator", (int)Tag.Enemy, 60, (int)enemyType.armored, false, true, 0, 0, 5, 0.8f, 0.3f, 1.2f, 10, 1, "Best friend of ghoul", "EnemiesSprites/Potator/Potator", "EnemiesSprites/Potator/PotatorDeathEffect"));
        AllEnemies.Add(new Enemy("Wasp", (int)Tag.Enemy, 60, (int)enemyType.veryfast, true, true, 2, 0, 15, 1, 2, 1.5f, 12, 1, "Invisible to most towers", "EnemiesSprites/Wasp/Wasp", "EnemiesSprites/Wasp/WaspDeathEffect"));
        AllEnemies.Add(new Enemy("Dragonfly", (int)Tag.Enemy, 100, (int)enemyType.boss, true, true, 2, 0, 10, 2, 0.4f, 2f, 50, 1, "Usual airborne helicopter with 3 wasps and 1 potator on the board", "EnemiesSprites/Dragonfly/Dragonfly", "EnemiesSprites/Dragonfly/DragonflyDeathEffect"));
        AllEnemies.Add(new Enemy("Cyber", (int)Tag.Enemy, 45, (int)enemyType.bomb, false, false, 0, 0, 10, 2, 0.4f, 2, 12, 1, "Invisible to most towers", "EnemiesSprites/Cyber/Cyber", "EnemiesSprites/Cyber/CyberDeathEffect"));
        // QueenOfSwarm appears only in the enemy list: 5000 health, bounty 100 and baseDamage 100.
        AllEnemies.Add(new Enemy("QueenOfSwarm", (int)Tag.Enemy, 5000, (int)enemyType.Rainer, true, true, 2, 0, 40, 1, 2, 0.5f, 100, 100, "Calls insects when take damage", "EnemiesSprites/QueenOfSwarm/QueenOfSwarm", "EnemiesSprites/QueenOfSwarm/QueenOfSwarmDeathEffect"));

        // Units take side Tag.Unit and the price overload; the extra argument before bounty is the
        // price, so the unit Bug costs 10 and has bounty 5, against bounty 7 for the enemy Bug.
        AllUnits.Add(new Enemy("Bug", (int)Tag.Unit, 20, (int)enemyType.usual, true, true, 2, 0, 2, 0.25f, 0.3f, 3, 10, 5, 1, "Just a small and fast swarm of flying enemies", "EnemiesSprites/Bug/Bug", "EnemiesSprites/Bug/BugDeathEffect"));
        AllUnits.Add(new Enemy("Ghoul", (int)Tag.Unit, 40, (int)enemyType.armored, false, true, 0, 0, 6, 1, 0.3f, 1, 20, 10, 1, "Ghouls are radiation-infected people, explode after death", "EnemiesSprites/Ghoul/Ghoul", "EnemiesSprites/Ghoul/GhoulDeathEffect"));
        AllUnits.Add(new Enemy("Potator", (int)Tag.Unit, 60, (int)enemyType.armored, false, true, 0, 0, 5, 0.8f, 0.3f, 1.2f, 20, 10, 1, "Ghoul's best friend", "EnemiesSprites/Potator/Potator", "EnemiesSprites/Potator/PotatorDeathEffect"));
        AllUnits.Add(new Enemy("Wasp", (int)Tag.Unit, 60, (int)enemyType.veryfast, true, true, 2, 0, 15, 1, 2, 1.5f, 25, 12, 1, "Invisible to most towers", "EnemiesSprites/Wasp/Wasp", "EnemiesSprites/Wasp/WaspDeathEffect"));
        // The unit Dragonfly differs from the enemy one beyond price: damageRange 0.7 instead of
        // 0.4, speed 1 instead of 2, baseDamage 2 instead of 1.
        AllUnits.Add(new Enemy("Dragonfly", (int)Tag.Unit, 100, (int)enemyType.boss, true, true, 2, 0, 10, 2, 0.7f, 1f, 100, 50, 2, "Usual airborne helicopter with 3 wasps and 1 potator on the board", "EnemiesSprites/Dragonfly/Dragonfly", "EnemiesSprites/Dragonfly/DragonflyDeathEffect"));
        AllUnits.Add(new Enemy("Cyber", (int)Tag.Unit, 45, (int)enemyType.bomb, false, false, 0, 0, 10, 2, 0.4f, 2, 25, 12, 1, "Invisible to most towers", "EnemiesSprites/Cyber/Cyber", "EnemiesSprites/Cyber/CyberDeathEffect"));
    }
}
