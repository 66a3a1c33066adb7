/*
 * Runs one friendly unit that walks the level route backwards and fights enemies it meets on the
 * way. Start picks one of nine search methods from airAttacking and scaning, and InvokeRepeating
 * runs it every 0.01 s. Each search finds the nearest matching enemy within damageRange, attacks
 * it once the cooldown has run out, and sets or clears selfUnit.fight. Update reads that flag to
 * decide whether Move runs. When health reaches zero, selfUnit.type selects the death behaviour:
 * an area blast on nearby enemies, a split into four units, or plain removal.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UnitScript : MonoBehaviour
{
    /// <summary>
    /// Holds all the mutable stats this script reads and writes, such as cooldown, fight flag,
    /// speed, health and damage. The spawner assigns it after Instantiate and before Start runs.
    /// </summary>
    public Enemy selfUnit;
    /// <summary>
    /// Filled by GetWaypoints. Move indexes it every frame while not fighting, so it must hold at
    /// least one point before the first Update.
    /// </summary>
    public List<GameObject> wayPoints = new List<GameObject>();

    public GameObject unitPrefab;
    /// <summary>
    /// Index of the waypoint being walked to. SpawnUnit copies it into split units so they resume
    /// from the same point of the route.
    /// </summary>
    private int wayIndex = 0;

    public Color NoHPColor; 
    public Color fullHPColor;
    public Image HealthBar;
    public GameObject deathEffectPrefab;

    private void Start()
    {
        // The sprite comes from the assigned stats, so selfUnit must already be set when Start
        // runs.
        GetComponent<SpriteRenderer>().sprite = selfUnit.Spr;
        if (selfUnit.flying == true)
        {
            // Flying units draw at sorting order 13, above sprites with a lower order.
            GetComponent<SpriteRenderer>().sortingOrder = 13;
        }
        if (selfUnit.targeting == false)
        {
            // Units with targeting false are drawn at alpha 100/255, about 39% opaque.
            GetComponent<SpriteRenderer>().color = new Color(1f, 1f, 1f, 100f / 255);
        }
        // Starts the repeating search, so target checks begin in the first frame.
        SearchPersonTarget();
    }

    private void Update()
    {
        // The cooldown counts down by frame time and may end slightly below zero. CanAttack treats
        // any value of zero or less as ready.
        if (selfUnit.currCooldown > 0)
        {
            selfUnit.currCooldown -= Time.deltaTime;
        }

        // While an enemy is in range, the search keeps fight true, so the unit stands still;
        // movement resumes once a search finds nothing.
        if (selfUnit.fight == false)
        {
            Move();
        }
    }


    private bool CanAttack()
    {
        return selfUnit.currCooldown <= 0;
    }

    private void Attack(Transform enemy)
    {
        // Resets the cooldown to damageRate. With damageRate 0.5, the next hit can land 0.5 s
        // later, even though the search runs every 0.01 s.
        selfUnit.currCooldown = selfUnit.damageRate;
        enemy.GetComponent<EnemyScript>().TakeDamage(selfUnit.damage);
        // Fight is only set here, on an actual hit. While the cooldown runs, the unit keeps
        // standing because the flag stays true until a search finds no target.
        selfUnit.fight = true;
    }

    


    /// <summary>
    /// The two fields select the filter. airAttacking 0 picks non-flying enemies, 1 flying and 2
    /// both. scaning 0 picks enemies with currTargeting true, 1 false and 2 either. Any other value
    /// pair starts no search. InvokeRepeating discards the returned Transform.
    /// </summary>
    public void SearchPersonTarget()
    {
        // Искать только наземных
        if (selfUnit.airAttacking == 0 && selfUnit.scaning == 0)
        {
            InvokeRepeating("SearchUnflyingTargetingTarget", 0f, 0.01f);
        }
        if (selfUnit.airAttacking == 0 && selfUnit.scaning == 1)
        {
            InvokeRepeating("SearchUnflyingUntargetingTarget", 0f, 0.01f);
        }
        if (selfUnit.airAttacking == 0 && selfUnit.scaning == 2)
        {
            InvokeRepeating("SearchUnflyingTarget", 0f, 0.01f);
        }
        // Искать только воздушных
        if (selfUnit.airAttacking == 1 && selfUnit.scaning == 0)
        {
            InvokeRepeating("SearchFlyingTargetingTarget", 0f, 0.01f);
        }
        if (selfUnit.airAttacking == 1 && selfUnit.scaning == 1)
        {
            InvokeRepeating("SearchFlyingUntargetingTarget", 0f, 0.01f);
        }
        if (selfUnit.airAttacking == 1 && selfUnit.scaning == 2)
        {
            InvokeRepeating("SearchFlyingTarget", 0f, 0.01f);
        }
        // Искать воздушных и наземных
        if (selfUnit.airAttacking == 2 && selfUnit.scaning == 0)
        {
            InvokeRepeating("SearchTargetingTarget", 0f, 0.01f);
        }
        if (selfUnit.airAttacking == 2 && selfUnit.scaning == 1)
        {
            InvokeRepeating("SearchUntargetingTarget", 0f, 0.01f);
        }
        if (selfUnit.airAttacking == 2 && selfUnit.scaning == 2)
        {
            InvokeRepeating("SearchTarget", 0f, 0.01f);
        }
    }




    Transform SearchFlyingTargetingTarget()
    {
        Transform targetTransform = null;
        float shortDistance = Mathf.Infinity;
        // Finds the closest enemy that is flying, has currTargeting true and lies within
        // damageRange. Example with range 2: enemies at 3 and 1.5 give 1.5. The 3 passes the
        // distance check but fails the range check, so shortDistance stays infinite until then.
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            if (enemy.GetComponent<EnemyScript>().selfEnemy.flying == true)
            {
                if (enemy.GetComponent<EnemyScript>().selfEnemy.currTargeting == true)
                {
                    float distance = Vector2.Distance(transform.position, enemy.transform.position);
                    // Strict less-than keeps the first enemy found when two lie at the same
                    // distance.
                    if (distance < shortDistance)
                    {
                        if (distance <= selfUnit.damageRange)
                        {
                            targetTransform = enemy.transform;
                            shortDistance = distance;
                        }
                    }
                }
            }
        }

        // A target found while the cooldown is running is not hit, and fight is left as it was.
        if (targetTransform != null)
        {
            if (CanAttack())
            {
                Attack(targetTransform);
            }
        }
        else
        {
            // Clearing fight lets Update move the unit again on the next frame.
            selfUnit.fight = false;
        }
        return targetTransform;
    }
    

    Transform SearchUnflyingTargetingTarget()
    {
        Transform targetTransform = null;
        float shortDistance = Mathf.Infinity;
        // Same search as the flying version, but only for non-flying enemies that have
        // currTargeting true.
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            if (enemy.GetComponent<EnemyScript>().selfEnemy.flying == false)
            {
                if (enemy.GetComponent<EnemyScript>().selfEnemy.currTargeting == true)
                {
                    float distance = Vector2.Distance(transform.position, enemy.transform.position);
                    if (distance < shortDistance)
                    {
                        if (distance <= selfUnit.damageRange)
                        {
                            targetTransform = enemy.transform;
                            shortDistance = distance;
                        }
                    }
                }
            }
        }

        if (targetTransform != null)
        {
            if (CanAttack())
            {
                Attack(targetTransform);
            }
        }
        else
        {
            selfUnit.fight = false;
        }
        return targetTransform;
    }

    Transform SearchTargetingTarget()
    {
        Transform targetTransform = null;
        float shortDistance = Mathf.Infinity;
        // Ignores flying state and accepts any enemy with currTargeting true.
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            
            if (enemy.GetComponent<EnemyScript>().selfEnemy.currTargeting == true)
            {
                float distance = Vector2.Distance(transform.position, enemy.transform.position);
                if (distance < shortDistance)
                {
                    if (distance <= selfUnit.damageRange)
                    {
                        targetTransform = enemy.transform;
                        shortDistance = distance;
                    }
                }
            }
            
        }

        if (targetTransform != null)
        {
            if (CanAttack())
            {
                Attack(targetTransform);
            }
        }
        else
        {
            selfUnit.fight = false;
        }
        return targetTransform;
    }




    Transform SearchFlyingUntargetingTarget()
    {
        Transform targetTransform = null;
        float shortDistance = Mathf.Infinity;
        // Picks flying enemies whose currTargeting is false.
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            if (enemy.GetComponent<EnemyScript>().selfEnemy.flying == true)
            {
                if (enemy.GetComponent<EnemyScript>().selfEnemy.currTargeting == false)
                {
                    float distance = Vector2.Distance(transform.position, enemy.transform.position);
                    if (distance < shortDistance)
                    {
                        if (distance <= selfUnit.damageRange)
                        {
                            targetTransform = enemy.transform;
                            shortDistance = distance;
                        }
                    }
                }
            }
        }

        if (targetTransform != null)
        {
            if (CanAttack())
            {
                Attack(targetTransform);
            }
        }
        else
        {
            selfUnit.fight = false;
        }
        return targetTransform;
    }


    Transform SearchUnflyingUntargetingTarget()
    {
        Transform targetTransform = null;
        float shortDistance = Mathf.Infinity;
        // Picks non-flying enemies whose currTargeting is false.
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            if (enemy.GetComponent<EnemyScript>().selfEnemy.flying == false)
            {
                if (enemy.GetComponent<EnemyScript>().selfEnemy.currTargeting == false)
                {
                    float distance = Vector2.Distance(transform.position, enemy.transform.position);
                    if (distance < shortDistance)
                    {
                        if (distance <= selfUnit.damageRange)
                        {
                            targetTransform = enemy.transform;
                            shortDistance = distance;
                        }
                    }
                }
            }
        }

        if (targetTransform != null)
        {
            if (CanAttack())
            {
                Attack(targetTransform);
            }
        }
        else
        {
            selfUnit.fight = false;
        }
        return targetTransform;
    }

    Transform SearchUntargetingTarget()
    {
        Transform targetTransform = null;
        float shortDistance = Mathf.Infinity;
        // Ignores flying state and accepts any enemy whose currTargeting is false.
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {

            if (enemy.GetComponent<EnemyScript>().selfEnemy.currTargeting == false)
            {
                float distance = Vector2.Distance(transform.position, enemy.transform.position);
                if (distance < shortDistance)
                {
                    if (distance <= selfUnit.damageRange)
                    {
                        targetTransform = enemy.transform;
                        shortDistance = distance;
                    }
                }
            }

        }

        if (targetTransform != null)
        {
            if (CanAttack())
            {
                Attack(targetTransform);
            }
        }
        else
        {
            selfUnit.fight = false;
        }
        return targetTransform;
    }





    Transform SearchFlyingTarget() // Ищет воздушных
    {
        Transform targetTransform = null;
        float shortDistance = Mathf.Infinity;
        // Filters on flying only and ignores currTargeting.
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            if (enemy.GetComponent<EnemyScript>().selfEnemy.flying == true)
            {
                float distance = Vector2.Distance(transform.position, enemy.transform.position);
                if (distance < shortDistance)
                {
                    if (distance <= selfUnit.damageRange)
                    {
                        targetTransform = enemy.transform;
                        shortDistance = distance;
                    }
                }
            }
        }

        if (targetTransform != null)
        {
            if (CanAttack())
            {
                Attack(targetTransform);
            }
        }
        else
        {
            selfUnit.fight = false;
        }
        return targetTransform;
    }
    Transform SearchUnflyingTarget()
    {
        Transform targetTransform = null;
        float shortDistance = Mathf.Infinity;
        // Filters on non-flying only and ignores currTargeting.
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            if (enemy.GetComponent<EnemyScript>().selfEnemy.flying == false)
            {
                float distance = Vector2.Distance(transform.position, enemy.transform.position);
                if (distance < shortDistance)
                {
                    if (distance <= selfUnit.damageRange)
                    {
                        targetTransform = enemy.transform;
                        shortDistance = distance;
                    }
                }
            }
        }

        if (targetTransform != null)
        {
            if (CanAttack())
            {
                Attack(targetTransform);
            }
        }
        else
        {
            selfUnit.fight = false;
        }

        return targetTransform;
    }

    Transform SearchTarget()
    {
        Transform targetTransform = null;
        float shortDistance = Mathf.Infinity;
        // No filter: every Enemy-tagged object within damageRange is a candidate.
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            float distance = Vector2.Distance(transform.position, enemy.transform.position);
            if (distance < shortDistance)
            {
                if (distance <= selfUnit.damageRange)
                {
                    targetTransform = enemy.transform;
                    shortDistance = distance;
                }
            }
        }


        if (targetTransform != null)
        {
            if (CanAttack())
            {
                Attack(targetTransform);
            }
        }
        else
        {
            selfUnit.fight = false;
        }

        return targetTransform;
    }





    public void GetWaypoints()
    {
        // Appends the level route to the list without clearing it first, so SpawnUnit clears the
        // list before calling this.
        for (int i = 0; i < FindObjectOfType<LevelManagerScript>().wayPoints.Count; i++)
        {
            wayPoints.Add(FindObjectOfType<LevelManagerScript>().wayPoints[i]);
        }
        // Reversing makes units start at the last level waypoint and walk the route backwards.
        wayPoints.Reverse();
    }
    private void Move()
    {
        Transform wayPointTransform = wayPoints[wayIndex].transform; //Следующая точка по маршруту для юнита
        // The aim point is offset from the waypoint transform by half the sprite width to the
        // right and half its height down.
        Vector3 wayPoint = new Vector3(wayPointTransform.position.x + wayPointTransform.GetComponent<SpriteRenderer>().bounds.size.x / 2f, wayPointTransform.position.y-wayPointTransform.GetComponent<SpriteRenderer>().bounds.size.y / 2f); //Координаты следующей точки
        Vector3 direction = wayPoint - transform.position;

        // Normalizing gives a constant speed of currSpeed units per second whatever the remaining
        // distance.
        transform.Translate(direction.normalized * Time.deltaTime * selfUnit.currSpeed);//двигать юнита в нужном направлении с учетом его скорости

        // The unit counts as arrived within 0.1 units. Without this tolerance the per-frame steps
        // could overshoot the exact point.
        if (Vector3.Distance(transform.position, wayPoint) < 0.1f) //если юнит близко к следующей точке, то ...
        {
            if (wayIndex < wayPoints.Count - 1) //если это не конечная точка
            {
                // Поворачивание спрайта влево/вправо
                if (wayPoints[wayIndex].transform.position.x < wayPoints[wayIndex + 1].transform.position.x)
                {
                    GetComponent<SpriteRenderer>().flipX = false;
                }
                // When both waypoints share the same x, neither branch runs and the sprite keeps
                // its current facing.
                if (wayPoints[wayIndex].transform.position.x > wayPoints[wayIndex + 1].transform.position.x)
                {
                    GetComponent<SpriteRenderer>().flipX = true;
                }
                wayIndex++; //то перемещаемся к следующей точке
            }
            else //если это конечная точка
            {
                // Reaching the end of the route pays the unit's bounty into Iron. Split units have
                // bounty 0, so they pay nothing.
                GameManagerScript.Instance.Iron += selfUnit.bounty; //выдать игроку за юнита награду
                Destroy(gameObject); //уничтожаем юнита
            }
        }
    }

    

    public void TakeDamage(float damage)
    {
        // The health guard makes hits on an already dead unit do nothing, so the death handling
        // runs only once.
        if (selfUnit.health > 0)
        {
            // Armor divides the damage. Example: damage 10 with armor 2 removes 5 health.
            selfUnit.health -= damage * (1f / selfUnit.armor);
            // Passing 0 damage still refreshes the bar; SpawnUnit uses this to show a copied
            // unit's health.
            HealthBar.fillAmount = selfUnit.health / selfUnit.maxHealth;
            CheckIsAlive();
        }
    }

    private void CheckIsAlive()
    {
        if (selfUnit.health <= 0)
        {
            switch (selfUnit.type)
            {
                // Type 1 explodes: it shows the effect and hits enemies within 2 units before the
                // unit is removed.
                case (int)EnemyType.SUICIDE_DEATH_ENEMY:
                    {
                        ShowDeathEffect();
                        AOESilents(2f, 2f);
                        Destroy(gameObject);
                        break;
                    }
                // Type 4 splits into one unit from AllEnemies[2] and three from AllEnemies[3]. The
                // three are spread 0.5 units apart horizontally.
                case (int)enemyType.boss: //Если юнит при смерти порождает других
                    {
                        SpawnUnit(2, new Vector3(0f, 0f)); //создать 1 юнита
                        SpawnUnit(3, new Vector3(-0.5f, 0f)); //создать 3 юнита
                        SpawnUnit(3, new Vector3(0f, 0f));
                        SpawnUnit(3, new Vector3(0.5f, 0f));

                        Destroy(gameObject); //уничтожить юнита
                        break;
                    }
                default:
                    Destroy(gameObject);
                    break;
            }
        }
    }

    

    public void StartSlow(float duration, float slowValue)
    {
        StartCoroutine(GetSlow(duration, slowValue));
    }
    IEnumerator GetSlow(float duration, float slowValue) //создание корутины. Для того чтобы корутина работала, она должна быть типа IEnumerator.
    {
        // The slow multiplies speed and divides cooldown by the same factor and undoes both
        // afterwards. Overlapping slows stack multiplicatively and undo cleanly only if each one
        // completes. A slowValue of 0 would make the undo divide by zero.
        selfUnit.currSpeed *= slowValue; //исходная скорость*slowValue
        // A factor below 1 also lengthens the attack cooldown, so a slowed unit attacks less often.
        selfUnit.damageRate /= slowValue; //изменяется перезарядка атаки
        yield return new WaitForSeconds(duration); //возвращение в начальное положение через duration секунд
        selfUnit.currSpeed /= slowValue;
        selfUnit.damageRate *= slowValue;
    }

    



    /// <summary>
    /// Hits every Unit-tagged object within range, this unit included, since its own distance is 0.
    /// Targets are gathered first and then damaged.
    /// </summary>
    public void AOEDamage(float range, float damage)
    {
        List<UnitScript> units = new List<UnitScript>();
        foreach (GameObject unit in GameObject.FindGameObjectsWithTag("Unit"))
        {
            if (Vector2.Distance(transform.position, unit.transform.position) <= range)
            {
                units.Add(unit.GetComponent<UnitScript>());
            }
        }
        foreach (UnitScript unit in units)
        {
            unit.TakeDamage(damage);
        }
    }

    /// <summary>
    /// Deals five times this unit's damage to every enemy within range. Example: damage 4 gives 20
    /// per enemy. The duration argument is not read.
    /// </summary>
    public void AOESilents(float range, float duration)
    {
        List<EnemyScript> enemies = new List<EnemyScript>();
        foreach (GameObject enemy in GameObject.FindGameObjectsWithTag("Enemy"))
        {
            if (Vector2.Distance(transform.position, enemy.transform.position) <= range)
            {
                enemies.Add(enemy.GetComponent<EnemyScript>());
            }
        }
        foreach (EnemyScript enemy in enemies)
        {
            enemy.TakeDamage(selfUnit.damage * 5f);
        }
    }



    private void ShowDeathEffect()
    {
        // The effect lives for 2 s, as EffectScript reads it, and sits 0.1 units above the dead
        // unit.
        GameObject deathGameObject = Instantiate(deathEffectPrefab);
        deathGameObject.GetComponent<EffectScript>().duration = 2f;
        deathGameObject.GetComponent<SpriteRenderer>().sprite = selfUnit.deathEffect;
        deathGameObject.transform.position = transform.position + new Vector3(0f, 0.1f);
    }


    private void SpawnUnit(int numberOfEnemy, Vector3 offset)
    {
        GameObject unit = Instantiate(unitPrefab);
        // Clearing before GetWaypoints keeps the new unit from doubling the route copied from the
        // prefab.
        unit.GetComponent<UnitScript>().wayPoints.Clear();
        unit.GetComponent<UnitScript>().GetWaypoints();
        // With worldPositionStays false the local position is kept. The world position is then set
        // explicitly a few lines below.
        unit.transform.SetParent(FindObjectOfType<EnemySpawnerScript>().transform, false); //Делает созданный объект дочерним для спавнера врагов
        // Enemy is a struct, so this copies the AllEnemies entry; zeroing bounty and price changes
        // only this unit.
        unit.GetComponent<UnitScript>().selfUnit = FindObjectOfType<GameControllerScript>().AllEnemies[numberOfEnemy];
        unit.GetComponent<UnitScript>().selfUnit.bounty = 0;
        unit.GetComponent<UnitScript>().selfUnit.price = 0;
        // The Animator layer index equals the enemy type number, so the type chooses which
        // animation layer shows.
        unit.GetComponent<Animator>().SetLayerWeight(unit.GetComponent<UnitScript>().selfUnit.type, 1f);
        unit.transform.position = transform.position + offset;
        unit.GetComponent<UnitScript>().wayIndex = wayIndex;
        // A zero-damage hit only syncs the health bar to the copied stats.
        unit.GetComponent<UnitScript>().TakeDamage(0f);
        // Three overlapping 0.5 slows cut speed to 0.125 at once and raise damageRate eightfold.
        // Speed comes back to 0.25 after 0.25 s, 0.5 after 0.5 s and full after 1 s, which gives
        // the new units a staggered start.
        unit.GetComponent<UnitScript>().StartSlow(0.25f, 0.5f);
        unit.GetComponent<UnitScript>().StartSlow(0.5f, 0.5f);
        unit.GetComponent<UnitScript>().StartSlow(1f, 0.5f);
    }




}
