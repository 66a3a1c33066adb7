/*
 * Moves one enemy along the level's waypoint path, fights player units in range, and handles
 * damage, death and timed status effects. Start reads the shared waypoint list and schedules one
 * repeating target search chosen by airAttacking and scaning; each search finds the nearest
 * matching unit within damageRange and attacks it when the cooldown allows. The fight flag links
 * the two halves: an attack sets it and halts Move in Update, and a search that finds nothing
 * clears it so walking resumes. All stats live in selfEnemy, which skills, area effects and
 * SpawnEnemy change directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class EnemyScript : MonoBehaviour
{
    //--------------------------------------------
    public List<GameObject> wayPoints = new List<GameObject>();
    //--------------------------------------------
    public Enemy selfEnemy;
    public GameObject enemyPrefab;
    /// <summary>
    /// Index into wayPoints of the waypoint being walked to; starts at 0 and is copied to enemies
    /// created by SpawnEnemy.
    /// </summary>
    private int wayIndex;
    /// <summary>
    /// The running GetScanning coroutine, kept so a new StartBeVisible can stop it first.
    /// </summary>
    private IEnumerator scanning;

    public Color noHPColor;

    public Color fullHPColor;

    public Image HealthBar;

    public GameObject deathEffectPrefab;

    void Start()
    {
        GetWaypoints();
        GetComponent<SpriteRenderer>().sprite = selfEnemy.Spr;
        // Flying enemies get sorting order 13 so they draw above sprites with lower orders.
        if (selfEnemy.flying == true)
        {
            GetComponent<SpriteRenderer>().sortingOrder = 13;
        }
        // Enemies that cannot be targeted are drawn at alpha 100/255; GetScanning returns to this
        // alpha when a reveal ends.
        if (selfEnemy.targeting == false)
        {
            GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 100f / 255f);
        }
        // Must run after selfEnemy is set, since the search it schedules depends on airAttacking
        // and scaning.
        SearchPersonTarget();
    }
    //----------------------------------------
    void Update()
    {
        // The cooldown counts down in seconds; CanAttack allows a hit once it reaches zero or
        // below.
        if (selfEnemy.currCooldown > 0)
        {
            selfEnemy.currCooldown -= Time.deltaTime;
        }
        // Walking stops while fight is true; only a target search that finds nothing sets it back
        // to false.
        if (selfEnemy.fight == false) Move();
    }
    //----------------------------------------
    private bool CanAttack()
    {
        return selfEnemy.currCooldown <= 0f;
    }
    private void Attack(Transform unit)
    {
        // The cooldown restarts at damageRate, so a damageRate of 1.5 allows at most one hit every
        // 1.5 seconds.
        selfEnemy.currCooldown = selfEnemy.damageRate;
        unit.GetComponent<UnitScript>().TakeDamage(selfEnemy.damage);
        selfEnemy.fight = true;
    }
    //------------------------------------------
    public void SearchPersonTarget()
    {
        // airAttacking picks unit kind (0 ground only, 1 flying only, 2 both) and scaning picks
        // visibility (0 currently targetable only, 1 untargetable only, 2 both); one of nine
        // searches then repeats every 0.01 seconds, and none starts if either value lies outside 0
        // to 2.
        if (selfEnemy.airAttacking == 0 && selfEnemy.scaning == 0) InvokeRepeating("SearchUnflyingTargetingTarget", 0f, 0.01f);
        if (selfEnemy.airAttacking == 0 && selfEnemy.scaning == 1) InvokeRepeating("SearchUnflyingUntargetingTarget", 0f, 0.01f);
        if (selfEnemy.airAttacking == 0 && selfEnemy.scaning == 2) InvokeRepeating("SearchUnflyingTarget", 0f, 0.01f);
        if (selfEnemy.airAttacking == 1 && selfEnemy.scaning == 0) InvokeRepeating("SearchFlyingTargetingTarget", 0f, 0.01f);
        if (selfEnemy.airAttacking == 1 && selfEnemy.scaning == 1) InvokeRepeating("SearchFlyingUntargetingTarget", 0f, 0.01f);
        if (selfEnemy.airAttacking == 1 && selfEnemy.scaning == 2) InvokeRepeating("SearchFlyingTarget", 0f, 0.01f);
        if (selfEnemy.airAttacking == 2 && selfEnemy.scaning == 0) InvokeRepeating("SearchTargetingTarget", 0f, 0.01f);
        if (selfEnemy.airAttacking == 2 && selfEnemy.scaning == 1) InvokeRepeating("SearchUntargetingTarget", 0f, 0.01f);
        if (selfEnemy.airAttacking == 2 && selfEnemy.scaning == 2) InvokeRepeating("SearchTarget", 0f, 0.01f);
    }

    
    /// <summary>
    /// Like the other eight searches, scans every object tagged Unit, keeps the closest one within
    /// damageRange that passes the filter, here flying and currently targetable, and attacks it if
    /// the cooldown is done. Strict less-than keeps the first unit found among equal distances.
    /// With no match, fight is cleared so Update resumes walking; with a match still cooling down,
    /// fight keeps its value.
    /// </summary>
    private Transform SearchFlyingTargetingTarget()
    {
        Transform target = null;
        float minDistance = Mathf.Infinity;

        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (unit.GetComponent<UnitScript>().selfUnit.flying == true && unit.GetComponent<UnitScript>().selfUnit.currTargeting == true)
            {
                float distance = Vector2.Distance(transform.position, unit.transform.position);

                // Range is inclusive: with damageRange 2, a unit exactly 2 away can be chosen.
                if ((distance < minDistance) && (distance <= selfEnemy.damageRange))
                {
                    target = unit.transform;
                    minDistance = distance;
                }
            }
        }

        if (target != null)
        {
            if (CanAttack()) Attack(target);
        }
        else
        {
            selfEnemy.fight = false;
        }
        return target;
    }
    /// <summary>
    /// Same search, limited to ground units that are currently targetable.
    /// </summary>
    private Transform SearchUnflyingTargetingTarget()
    {
        Transform target = null;
        float minDistance = Mathf.Infinity;

        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (unit.GetComponent<UnitScript>().selfUnit.flying == false && unit.GetComponent<UnitScript>().selfUnit.currTargeting == true)
            {
                float distance = Vector2.Distance(transform.position, unit.transform.position);

                if ((distance < minDistance) && (distance <= selfEnemy.damageRange))
                {
                    target = unit.transform;
                    minDistance = distance;
                }
            }
        }

        if (target != null)
        {
            if (CanAttack()) Attack(target);
        }
        else
        {
            selfEnemy.fight = false;
        }
        return target;
    }
    /// <summary>
    /// Targetable units of either kind.
    /// </summary>
    private Transform SearchTargetingTarget()
    {
        Transform target = null;
        float minDistance = Mathf.Infinity;

        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (unit.GetComponent<UnitScript>().selfUnit.currTargeting == true)
            {
                float distance = Vector2.Distance(transform.position, unit.transform.position);

                if ((distance < minDistance) && (distance <= selfEnemy.damageRange))
                {
                    target = unit.transform;
                    minDistance = distance;
                }
            }
        }

        if (target != null)
        {
            if (CanAttack()) Attack(target);
        }
        else
        {
            selfEnemy.fight = false;
        }
        return target;
    }


    /// <summary>
    /// Flying units that are currently not targetable.
    /// </summary>
    private Transform SearchFlyingUntargetingTarget()
    {
        Transform target = null;
        float minDistance = Mathf.Infinity;

        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (unit.GetComponent<UnitScript>().selfUnit.flying == true && unit.GetComponent<UnitScript>().selfUnit.currTargeting == false)
            {
                float distance = Vector2.Distance(transform.position, unit.transform.position);

                if ((distance < minDistance) && (distance <= selfEnemy.damageRange))
                {
                    target = unit.transform;
                    minDistance = distance;
                }
            }
        }

        if (target != null)
        {
            if (CanAttack()) Attack(target);
        }
        else
        {
            selfEnemy.fight = false;
        }
        return target;
    }
    /// <summary>
    /// Ground units that are currently not targetable.
    /// </summary>
    private Transform SearchUnflyingUntargetingTarget()
    {
        Transform target = null;
        float minDistance = Mathf.Infinity;

        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (unit.GetComponent<UnitScript>().selfUnit.flying == false && unit.GetComponent<UnitScript>().selfUnit.currTargeting == false)
            {
                float distance = Vector2.Distance(transform.position, unit.transform.position);

                if ((distance < minDistance) && (distance <= selfEnemy.damageRange))
                {
                    target = unit.transform;
                    minDistance = distance;
                }
            }
        }

        if (target != null)
        {
            if (CanAttack()) Attack(target);
        }
        else
        {
            selfEnemy.fight = false;
        }
        return target;
    }
    /// <summary>
    /// Untargetable units of either kind.
    /// </summary>
    private Transform SearchUntargetingTarget()
    {
        Transform target = null;
        float minDistance = Mathf.Infinity;

        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (unit.GetComponent<UnitScript>().selfUnit.currTargeting == false)
            {
                float distance = Vector2.Distance(transform.position, unit.transform.position);

                if ((distance < minDistance) && (distance <= selfEnemy.damageRange))
                {
                    target = unit.transform;
                    minDistance = distance;
                }
            }
        }

        if (target != null)
        {
            if (CanAttack()) Attack(target);
        }
        else
        {
            selfEnemy.fight = false;
        }
        return target;
    }


    /// <summary>
    /// Flying units regardless of targetability.
    /// </summary>
    private Transform SearchFlyingTarget()
    {
        Transform target = null;
        float minDistance = Mathf.Infinity;

        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (unit.GetComponent<UnitScript>().selfUnit.flying == true)
            {
                float distance = Vector2.Distance(transform.position, unit.transform.position);

                if ((distance < minDistance) && (distance <= selfEnemy.damageRange))
                {
                    target = unit.transform;
                    minDistance = distance;
                }
            }
        }

        if (target != null)
        {
            if (CanAttack()) Attack(target);
        }
        else
        {
            selfEnemy.fight = false;
        }
        return target;
    }
    /// <summary>
    /// Ground units regardless of targetability.
    /// </summary>
    private Transform SearchUnflyingTarget()
    {
        Transform target = null;
        float minDistance = Mathf.Infinity;

        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (unit.GetComponent<UnitScript>().selfUnit.flying == false)
            {
                float distance = Vector2.Distance(transform.position, unit.transform.position);

                if ((distance < minDistance) && (distance <= selfEnemy.damageRange))
                {
                    target = unit.transform;
                    minDistance = distance;
                }
            }
        }

        if (target != null)
        {
            if (CanAttack()) Attack(target);
        }
        else
        {
            selfEnemy.fight = false;
        }
        return target;
    }
    /// <summary>
    /// No filter: any Unit within damageRange.
    /// </summary>
    private Transform SearchTarget()
    {
        Transform target = null;
        float minDistance = Mathf.Infinity;

        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            {
                float distance = Vector2.Distance(transform.position, unit.transform.position);

                if ((distance < minDistance) && (distance <= selfEnemy.damageRange))
                {
                    target = unit.transform;
                    minDistance = distance;
                }
            }
        }

        if (target != null)
        {
            if (CanAttack()) Attack(target);
        }
        else
        {
            selfEnemy.fight = false;
        }
        return target;
    }
    //------------------------------------------
    public void GetWaypoints()
    {
        // The scene needs a LevelManagerScript with at least one waypoint, since Move indexes from
        // 0.
        wayPoints = FindObjectOfType<LevelManagerScript>().wayPoints;
    }
    private void Move()
    {
        Transform wayPoint = wayPoints[wayIndex].transform;
        // Aims at the waypoint shifted half its sprite width right and half its height down: a
        // waypoint at (2, 3) with 1 by 1 bounds gives (2.5, 2.5).
        Vector3 targetVector = new Vector3(wayPoint.position.x + wayPoint.GetComponent<SpriteRenderer>().bounds.size.x / 2, wayPoint.position.y - wayPoint.GetComponent<SpriteRenderer>().bounds.size.y / 2);
        Vector3 direction = targetVector - transform.position;
        // Normalizing makes the step independent of distance, so the enemy covers currSpeed units
        // per second.
        transform.Translate(direction.normalized * Time.deltaTime * selfEnemy.currSpeed);
        if (Vector3.Distance(transform.position, targetVector) < 0.1f)
        {
            // Before advancing, the sprite faces the next waypoint: flipped when it lies to the
            // left, unflipped when to the right, unchanged when x is equal.
            if (wayIndex < wayPoints.Count - 1)
            {
                if (wayPoints[wayIndex].transform.position.x < wayPoints[wayIndex + 1].transform.position.x)
                {
                    GetComponent<SpriteRenderer>().flipX = false;
                }
                if (wayPoints[wayIndex].transform.position.x > wayPoints[wayIndex + 1].transform.position.x)
                {
                    GetComponent<SpriteRenderer>().flipX = true;
                }
                wayIndex++;
            }
            else
            {
                // Reaching the final waypoint costs the player baseDamage lives and removes the
                // enemy.
                GameManagerScript.Instance.MinusLive(selfEnemy.baseDamage);
                Destroy(gameObject);
            }
        }
    }
    public void TakeDamage(float damage)
    {
        // Rainer enemies spawn one enemy of index 2, 3 or 4 in AllEnemies on every call, before
        // and regardless of the health check.
        if (selfEnemy.type == (int)enemyType.Rainer)
        {
            SpawnEnemy(UnityEngine.Random.Range(2, 5), new Vector3(0f, 0f));
        }
        // Damage applies only while health is positive, so further hits in the frame of death
        // change nothing.
        if (selfEnemy.health > 0)
        {
            // Damage is divided by armor: 10 damage against armor 2 removes 5 health, against
            // armor 0.5 removes 20.
            selfEnemy.health -= damage * (1 / selfEnemy.armor);
            CheckIsAlive();
            // Destroy takes effect at the end of the frame, so the bar still updates after a
            // killing hit.
            HealthBar.fillAmount = selfEnemy.health / selfEnemy.maxHealth;
        }
    }
    private void CheckIsAlive()
    {
        // Health of exactly zero counts as dead; the bounty is paid before any death behavior.
        if (selfEnemy.health <= 0f)
        {
            GameManagerScript.Instance.Iron += selfEnemy.bounty;
            switch (selfEnemy.type)
            {
                // Suicide enemies show their death effect, then within range 2 push tower
                // cooldowns back 2 seconds and hit units for five times their damage.
                case (int)EnemyType.SUICIDE_DEATH_ENEMY:
                    ShowDeathEffect();
                    AOESilents(2f, 2f);
                    Destroy(gameObject);
                    break;
                // A boss leaves one enemy of index 2 and one of index 3 at its position, plus
                // index 3 at 0.5 left and right.
                case (int)enemyType.boss:
                    SpawnEnemy(2, new Vector3(0f, 0f));
                    SpawnEnemy(3, new Vector3(-0.5f, 0f));
                    SpawnEnemy(3, new Vector3(0f, 0f));
                    SpawnEnemy(3, new Vector3(0.5f, 0f));
                    Destroy(gameObject);
                    break;
                default:
                    Destroy(gameObject);
                    break;
            }
        }
    }
    //-------------------------Навыки-------------------------
    public void StartSlow(float duration, float slowValue)
    {
        // Each call starts its own coroutine, so overlapping slows multiply and each undoes only
        // its own factor.
        StartCoroutine(GetSlow(duration, slowValue));
    }
    IEnumerator GetSlow(float duration, float slowValue)
    {
        // A slowValue below 1 cuts speed and raises damageRate, lengthening the wait between
        // attacks: 0.5 turns speed 2 into 1 and damageRate 1 into 2.
        selfEnemy.currSpeed *= slowValue;
        selfEnemy.damageRate /= slowValue;
        yield return new WaitForSeconds(duration);
        selfEnemy.currSpeed /= slowValue;
        selfEnemy.damageRate *= slowValue;
    }
    public void StartDisarmor(float duration, float disarmorValue)
    {
        StartCoroutine(GetDisarmor(duration, disarmorValue));
    }
    IEnumerator GetDisarmor(float duration, float disarmorValue)
    {
        // Since TakeDamage divides damage by armor, a disarmorValue of 0.5 doubles damage taken
        // for the duration.
        selfEnemy.armor *= disarmorValue;
        yield return new WaitForSeconds(duration);
        selfEnemy.armor /= disarmorValue;
    }
    
    public void StartBeVisible(float duration)
    {
        // Only the newest reveal restores visibility, so a repeated reveal extends the effect
        // instead of being cut short by an older timer.
        if (scanning != null) StopCoroutine(scanning);
        StartCoroutine(scanning = GetScanning(duration));
    }
    IEnumerator GetScanning(float duration)
    {
        this.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 1f);
        selfEnemy.currTargeting = true;
        yield return new WaitForSeconds(duration);
        // Afterwards currTargeting returns to the base targeting flag and alpha follows it: full
        // when targetable, 100/255 otherwise, as in Start.
        selfEnemy.currTargeting = selfEnemy.targeting;
        this.GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, selfEnemy.currTargeting ? 1f : 100f / 255f);
    }
    //----------------------------------------------------------

    //-------------------AOE--------------------
    public void AOEDamage(float range, float damage)
    {
        // Enemies in range are gathered first, then damaged; range is inclusive and the caster
        // itself is included when tagged Enemy, at distance 0.
        List<EnemyScript> AOEenemies = new List<EnemyScript>();
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            if (Vector2.Distance(transform.position, enemy.transform.position) <= range)
            {
                AOEenemies.Add(enemy.GetComponent<EnemyScript>());
            }
        }
        foreach (EnemyScript AOEenemy in AOEenemies)
        {
            AOEenemy.TakeDamage(damage);
        }
    }
    public void AOESilents(float range, float duration)
    {
        List<GameObject> AOEtowers = new List<GameObject>();
        // Towers must lie strictly inside range, while units may sit exactly on it; adding
        // duration to a tower cooldown delays its next shot by that many seconds.
        foreach (GameObject tower in GameObject.FindGameObjectsWithTag("Tower"))
        {
            if (Vector2.Distance(transform.position, tower.transform.position) < range)
            {
                AOEtowers.Add(tower);
            }
        }
        foreach (GameObject AOEtower in AOEtowers)
        {
            AOEtower.GetComponent<TowerScript>().selfTower.currCooldown += duration;
        }
        List<UnitScript> AOEunits = new List<UnitScript>();
        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (Vector2.Distance(transform.position, unit.transform.position) <= range)
            {
                AOEunits.Add(unit.GetComponent<UnitScript>());
            }
        }
        foreach (UnitScript AOEunit in AOEunits)
        {
            // Units are hit for five times this enemy's damage: damage 4 deals 20.
            AOEunit.TakeDamage(selfEnemy.damage * 5f);
        }

    }
    //-------------------------------------------
    private void ShowDeathEffect()
    {
        // The effect removes itself after 2 seconds through EffectScript and sits 0.1 above this
        // enemy.
        GameObject effect = Instantiate(deathEffectPrefab);
        effect.GetComponent<EffectScript>().duration = 2f;
        effect.GetComponent<SpriteRenderer>().sprite = selfEnemy.deathEffect;
        effect.transform.position = transform.position + new Vector3(0f, 0.1f);
    }
    /// <summary>
    /// Creates an enemy from AllEnemies[numberOfEnemy] at this position plus offset, scaled like
    /// wave spawns, and sends it on from this enemy's current waypoint.
    /// </summary>
    private void SpawnEnemy(int numberOfEnemy, Vector3 offset)
    {
        GameObject enemy = Instantiate(enemyPrefab);
        enemy.transform.SetParent(FindObjectOfType<EnemySpawnerScript>().transform, false);
        enemy.GetComponent<EnemyScript>().selfEnemy = FindObjectOfType<GameControllerScript>().AllEnemies[numberOfEnemy];
        // currGamemode 0 is SandBox in the spawner's gamemode enum.
        if(FindObjectOfType<EnemySpawnerScript>().currGamemode == 0)
        {
            // Health and damage scale by currDifficult to the power of spawnCount in sandbox, or
            // waveNumber in campaign. For example, 1.1 at wave 3 gives 1.331.
            enemy.GetComponent<EnemyScript>().selfEnemy.health = enemy.GetComponent<EnemyScript>().selfEnemy.maxHealth *= (float)Math.Pow(FindObjectOfType<GameManagerScript>().currDifficult, FindObjectOfType<EnemySpawnerScript>().spawnCount);
            enemy.GetComponent<EnemyScript>().selfEnemy.damage *= (float)Math.Pow(FindObjectOfType<GameManagerScript>().currDifficult, FindObjectOfType<EnemySpawnerScript>().spawnCount);
        }
        else
        {
            enemy.GetComponent<EnemyScript>().selfEnemy.health = enemy.GetComponent<EnemyScript>().selfEnemy.maxHealth *= (float)Math.Pow(FindObjectOfType<GameManagerScript>().currDifficult, FindObjectOfType<EnemySpawnerScript>().waveNumber);
            enemy.GetComponent<EnemyScript>().selfEnemy.damage *= (float)Math.Pow(FindObjectOfType<GameManagerScript>().currDifficult, FindObjectOfType<EnemySpawnerScript>().waveNumber);
        }
        // Spawned enemies pay no bounty on death.
        enemy.GetComponent<EnemyScript>().selfEnemy.bounty = 0;
        // The animator layer index equals the enemy type; full weight on that layer selects its
        // animations.
        enemy.GetComponent<Animator>().SetLayerWeight(enemy.GetComponent<EnemyScript>().selfEnemy.type, 1f);
        enemy.transform.position = transform.position + offset;
        // Copying the waypoint index keeps the new enemy from walking back to the start of the
        // path.
        enemy.GetComponent<EnemyScript>().wayIndex = this.wayIndex;
        // A zero-damage hit refreshes the health bar from the scaled health.
        enemy.GetComponent<EnemyScript>().TakeDamage(0f);
        // Three stacked 0.5 slows: speed is 0.125 times normal for 0.25 seconds, 0.25 times until
        // 0.5 seconds, 0.5 times until 1 second, then full.
        enemy.GetComponent<EnemyScript>().StartSlow(0.25f, 0.5f);
        enemy.GetComponent<EnemyScript>().StartSlow(0.5f, 0.5f);
        enemy.GetComponent<EnemyScript>().StartSlow(1f, 0.5f);
    }
}
