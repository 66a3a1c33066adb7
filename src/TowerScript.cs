using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class TowerScript : MonoBehaviour
{
    public GameObject projectile;
    public Tower selfTower;
    public TowerType selfType;
    public GameObject rangeTower;

    //Connections to other scripts
    private GameControllerScript gcs;
    private GameManagerScript GMS;

    // Start is called before the first frame update
    public void Start() {

        //Setting Scripts
        {
            gcs = FindObjectOfType<GameControllerScript>();
            GMS = FindObjectOfType<GameManagerScript>();
        }

        //Tower is taken from GameController
        selfTower = gcs.AllTowers[(int)selfType];
        // Resets only the skill timer. currCooldown keeps the catalogue entry's half cooldown.
        selfTower.currSkillCooldown = 0;

        if (selfTower.auraTower) {
            rangeTower.GetComponent<SpriteRenderer>().sprite = Resources.Load<Sprite>("TowerSprites/AuraOf" + selfTower.name);
            rangeTower.SetActive(true);
        }

        //Setting sprites
        {
            GetComponent<SpriteRenderer>().sprite = selfTower.Spr;
        }

        //Looking for target
        SearchPersonTarget();
    }

    private void Update() {
        //Timers for shooting and skills
        {
            if (selfTower.currCooldown > 0)
            {
                selfTower.currCooldown -= Time.deltaTime;
            }

            if (selfTower.currSkillCooldown > 0)
            {
                selfTower.currSkillCooldown -= Time.deltaTime;
            }
        }
    }

    private bool CanShoot() {
        return selfTower.currCooldown <= 0;
    }

    private bool CanUseSkill() {
        return selfTower.currSkillCooldown <= 0;
    }

    public void SearchPersonTarget() {
        //if tower is aura
        if (selfTower.auraTower) {
            // The aura method is called by name through reflection, so auraName must match a
            // parameterless method on this class. FridgeAura and WatcherAura fit; FreezingAura and
            // ScanningAura take arguments and cannot be invoked this way.
            InvokeRepeating(selfTower.auraName, 0f, selfTower.auraRate);

            //leave function
            return;
        }

        //if towers are non aura
        {
            //objective is unflying targeting closest
            if (selfTower.airAttacking == 0 && selfTower.scanning == 0) {
                // Scans every 0.05 s from the first frame. The scan also rotates the tower and
                // fires, so shooting is driven by this repeat, not by Update.
                InvokeRepeating("SearchUnflyingTargetingTarget", 0f, 0.05f);
            }

            //objective is unflying untargeting closest
            if (selfTower.airAttacking == 0 && selfTower.scanning == 1) {
                InvokeRepeating("SearchUnflyingUntargetingTarget", 0f, 0.05f);
            }

            //objective is unflying closest
            if (selfTower.airAttacking == 0 && selfTower.scanning == 2) {
                InvokeRepeating("SearchUnflyingTarget", 0f, 0.05f);
            }

            //objective is flying targeting closest
            if (selfTower.airAttacking == 1 && selfTower.scanning == 0) {
                InvokeRepeating("SearchFlyingTargetingTarget", 0f, 0.05f);
            }

            //objective is flying untargeting closest
            if (selfTower.airAttacking == 1 && selfTower.scanning == 1) {
                InvokeRepeating("SearchFlyingUntargetingTarget", 0f, 0.05f);
            }

            //objective is flying closest
            if (selfTower.airAttacking == 1 && selfTower.scanning == 2) {
                InvokeRepeating("SearchFlyingTarget", 0f, 0.05f);
            }

            //objective is all planes (flying and unflying) targeting closest
            if (selfTower.airAttacking == 2 && selfTower.scanning == 0) {
                InvokeRepeating("SearchTargetingTarget", 0f, 0.05f);
            }

            //objective is all planes (flying and unflying) untargeting closest
            if (selfTower.airAttacking == 2 && selfTower.scanning == 1) {
                InvokeRepeating("SearchUntargetingTarget", 0f, 0.05f);
            }

            //objective is all planes (flying and unflying) closest
            if (selfTower.airAttacking == 2 && selfTower.scanning == 2) {
                InvokeRepeating("SearchTarget", 0f, 0.05f);
            }
        }
    }

    /// <summary>
    /// Picks the nearest enemy within range using a strict less-than, so on equal distances the
    /// first one found is kept. It returns null when nothing qualifies. The return value is
    /// discarded when the method runs through InvokeRepeating.
    /// </summary>
    Transform SearchFlyingTargetingTarget() {
        Transform enemyTarget = null;
        float oldDistance = Mathf.Infinity;

        //Getting all posible targets
        foreach (GameObject el in GameObject.FindGameObjectsWithTag("Enemy")) {
            //"if" to only properly-types
            if (el.GetComponent<EnemyScript>().selfEnemy.flying && el.GetComponent<EnemyScript>().selfEnemy.currTargeting) {
                //calculate distance
                float newDistance = Vector2.Distance(transform.position, el.transform.position);
                //checking which is closest and in range
                if (newDistance < oldDistance && newDistance <= selfTower.range) {
                    oldDistance = newDistance;
                    enemyTarget = el.transform;
                }
            }
        }

        //Being turned on target
        if (enemyTarget != null) {
            //direction to target
            Vector2 turn = enemyTarget.position - transform.position;
            //angle of direction
            float rotZ = Mathf.Atan2(turn.y, turn.x) * Mathf.Rad2Deg;
            //turning user
            transform.rotation = Quaternion.Euler(0f,0f,rotZ);

            //Shooting tower
            if (CanShoot()) {
                Shoot(enemyTarget);
            }
        }
        return enemyTarget;
    }

    Transform SearchUnflyingTargetingTarget() {
        Transform enemyTarget = null;
        float oldDistance = Mathf.Infinity;

        //Getting all posible targets
        foreach (GameObject el in GameObject.FindGameObjectsWithTag("Enemy")) {
            //"if" to only properly-types
            if (!el.GetComponent<EnemyScript>().selfEnemy.flying && el.GetComponent<EnemyScript>().selfEnemy.currTargeting) {
                //calculate distance
                float newDistance = Vector2.Distance(transform.position, el.transform.position);
                //checking which is closest and in range
                if (newDistance < oldDistance && newDistance <= selfTower.range) {
                    oldDistance = newDistance;
                    enemyTarget = el.transform;
                }
            }
        }

        //Being turned on target
        if (enemyTarget != null) {
            //direction to target
            Vector2 turn = enemyTarget.position - transform.position;
            //angle of direction
            float rotZ = Mathf.Atan2(turn.y, turn.x) * Mathf.Rad2Deg;
            //turning user
            transform.rotation = Quaternion.Euler(0f,0f,rotZ);

            //Shooting tower
            if (CanShoot()) {
                Shoot(enemyTarget);
            }
        }
        return enemyTarget;
    }

    Transform SearchTargetingTarget() {
        Transform enemyTarget = null;
        float oldDistance = Mathf.Infinity;

        //Getting all posible targets
        foreach (GameObject el in GameObject.FindGameObjectsWithTag("Enemy")) {
            //"if" to only properly-types
            if (el.GetComponent<EnemyScript>().selfEnemy.currTargeting) {
                //calculate distance
                float newDistance = Vector2.Distance(transform.position, el.transform.position);
                //checking which is closest and in range
                if (newDistance < oldDistance && newDistance <= selfTower.range) {
                    oldDistance = newDistance;
                    enemyTarget = el.transform;
                }
            }
        }

        //Being turned on target
        if (enemyTarget != null) {
            //direction to target
            Vector2 turn = enemyTarget.position - transform.position;
            //angle of direction
            float rotZ = Mathf.Atan2(turn.y, turn.x) * Mathf.Rad2Deg;
            //turning user
            transform.rotation = Quaternion.Euler(0f,0f,rotZ);

            //Shooting tower
            if (CanShoot()) {
                Shoot(enemyTarget);
            }
        }
        return enemyTarget;
    }

    Transform SearchFlyingUntargetingTarget() {
        Transform enemyTarget = null;
        float oldDistance = Mathf.Infinity;

        //Getting all posible targets
        foreach (GameObject el in GameObject.FindGameObjectsWithTag("Enemy")) {
            //"if" to only properly-types
            if (el.GetComponent<EnemyScript>().selfEnemy.flying && !el.GetComponent<EnemyScript>().selfEnemy.currTargeting) {
                //calculate distance
                float newDistance = Vector2.Distance(transform.position, el.transform.position);
                //checking which is closest and in range
                if (newDistance < oldDistance && newDistance <= selfTower.range) {
                    oldDistance = newDistance;
                    enemyTarget = el.transform;
                }
            }
        }

        //Being turned on target
        if (enemyTarget != null) {
            //direction to target
            Vector2 turn = enemyTarget.position - transform.position;
            //angle of direction
            float rotZ = Mathf.Atan2(turn.y, turn.x) * Mathf.Rad2Deg;
            //turning user
            transform.rotation = Quaternion.Euler(0f,0f,rotZ);

            //Shooting tower
            if (CanShoot()) {
                Shoot(enemyTarget);
            }
        }
        return enemyTarget;
    }

    Transform SearchUnflyingUntargetingTarget() {
        Transform enemyTarget = null;
        float oldDistance = Mathf.Infinity;

        //Getting all posible targets
        foreach (GameObject el in GameObject.FindGameObjectsWithTag("Enemy")) {
            //"if" to only properly-types
            if (!el.GetComponent<EnemyScript>().selfEnemy.flying && !el.GetComponent<EnemyScript>().selfEnemy.currTargeting) {
                //calculate distance
                float newDistance = Vector2.Distance(transform.position, el.transform.position);
                //checking which is closest and in range
                if (newDistance < oldDistance && newDistance <= selfTower.range) {
                    oldDistance = newDistance;
                    enemyTarget = el.transform;
                }
            }
        }

        //Being turned on target
        if (enemyTarget != null) {
            //direction to target
            Vector2 turn = enemyTarget.position - transform.position;
            //angle of direction
            float rotZ = Mathf.Atan2(turn.y, turn.x) * Mathf.Rad2Deg;
            //turning user
            transform.rotation = Quaternion.Euler(0f,0f,rotZ);

            //Shooting tower
            if (CanShoot()) {
                Shoot(enemyTarget);
            }
        }
        return enemyTarget;
    }

    Transform SearchUntargetingTarget() {
        Transform enemyTarget = null;
        float oldDistance = Mathf.Infinity;

        //Getting all posible targets
        foreach (GameObject el in GameObject.FindGameObjectsWithTag("Enemy")) {
            //"if" to only properly-types
            if (!el.GetComponent<EnemyScript>().selfEnemy.currTargeting) {
                //calculate distance
                float newDistance = Vector2.Distance(transform.position, el.transform.position);
                //checking which is closest and in range
                if (newDistance < oldDistance && newDistance <= selfTower.range) {
                    oldDistance = newDistance;
                    enemyTarget = el.transform;
                }
            }
        }

        //Being turned on target
        if (enemyTarget != null) {
            //direction to target
            Vector2 turn = enemyTarget.position - transform.position;
            //angle of direction
            float rotZ = Mathf.Atan2(turn.y, turn.x) * Mathf.Rad2Deg;
            //turning user
            transform.rotation = Quaternion.Euler(0f,0f,rotZ);

            //Shooting tower
            if (CanShoot()) {
                Shoot(enemyTarget);
            }
        }
        return enemyTarget;
    }

    Transform SearchFlyingTarget() {
        Transform enemyTarget = null;
        float oldDistance = Mathf.Infinity;

        //Getting all posible targets
        foreach (GameObject el in GameObject.FindGameObjectsWithTag("Enemy")) {
            //"if" to only properly-types
            if (el.GetComponent<EnemyScript>().selfEnemy.flying) {
                //calculate distance
                float newDistance = Vector2.Distance(transform.position, el.transform.position);
                //checking which is closest and in range
                if (newDistance < oldDistance && newDistance <= selfTower.range) {
                    oldDistance = newDistance;
                    enemyTarget = el.transform;
                }
            }
        }

        //Being turned on target
        if (enemyTarget != null) {
            //direction to target
            Vector2 turn = enemyTarget.position - transform.position;
            //angle of direction
            float rotZ = Mathf.Atan2(turn.y, turn.x) * Mathf.Rad2Deg;
            //turning user
            transform.rotation = Quaternion.Euler(0f,0f,rotZ);

            //Shooting tower
            if (CanShoot()) {
                Shoot(enemyTarget);
            }
        }
        return enemyTarget;
    }

    Transform SearchUnflyingTarget() {
        Transform enemyTarget = null;
        float oldDistance = Mathf.Infinity;

        //Getting all posible targets
        foreach (GameObject el in GameObject.FindGameObjectsWithTag("Enemy")) {
            //"if" to only properly-types
            if (!el.GetComponent<EnemyScript>().selfEnemy.flying) {
                //calculate distance
                float newDistance = Vector2.Distance(transform.position, el.transform.position);
                //checking which is closest and in range
                if (newDistance < oldDistance && newDistance <= selfTower.range) {
                    oldDistance = newDistance;
                    enemyTarget = el.transform;
                }
            }
        }

        //Being turned on target
        if (enemyTarget != null) {
            //direction to target
            Vector2 turn = enemyTarget.position - transform.position;
            //angle of direction
            float rotZ = Mathf.Atan2(turn.y, turn.x) * Mathf.Rad2Deg;
            //turning user
            transform.rotation = Quaternion.Euler(0f,0f,rotZ);

            //Shooting tower
            if (CanShoot()) {
                Shoot(enemyTarget);
            }
        }
        return enemyTarget;
    }

    Transform SearchTarget() {
        Transform enemyTarget = null;
        float oldDistance = Mathf.Infinity;

        //Getting all posible targets
        foreach (GameObject el in GameObject.FindGameObjectsWithTag("Enemy")) {
            //calculate distance
            float newDistance = Vector2.Distance(transform.position, el.transform.position);
            //checking which is closest and in range
            if (newDistance < oldDistance && newDistance <= selfTower.range) {
                oldDistance = newDistance;
                enemyTarget = el.transform;
            }
        }

        //Being turned on target
        if (enemyTarget != null) {
            //direction to target
            Vector2 turn = enemyTarget.position - transform.position;
            //angle of direction
            float rotZ = Mathf.Atan2(turn.y, turn.x) * Mathf.Rad2Deg;
            //turning user
            transform.rotation = Quaternion.Euler(0f,0f,rotZ);

            //Shooting tower
            if (CanShoot()) {
                Shoot(enemyTarget);
            }
        }
        return enemyTarget;
    }

    //Function to shoot
        //uses custom cooldown
    void Shoot(Transform enemy) {
        //Shooting sound
        GetComponent<AudioSource>().PlayOneShot(selfTower.Audio, 0.256f);

        //Boolean only to shoot after cooldown
        selfTower.currCooldown = selfTower.cooldown;

        //Getting bullet
            //Real Bullet
        var bullet = Instantiate(projectile);
        bullet.GetComponent<TowerProjectileScript>().selfTower = selfTower;
            //Position start
        bullet.transform.position = transform.position + ((enemy.position - transform.position).normalized) * 3f / 4f;
            //Position end
        bullet.GetComponent<TowerProjectileScript>().SetTarget(enemy);

        //after shooting get experience
        GetExperience();

        //depending on tower
        switch (selfType) {
            //boost fire rate for a short time after shooting
            case TowerType.Gunner:
                StartCoroutine(BoostTowerRate(0.8f, 0.8f));
                break;

            default:
                break;
        }
    }

    public void GetIron() {
        //if hitting in red time
        if (FindObjectOfType<EnemySpawnerScript>().timeToSpawn >= (FindObjectOfType<EnemySpawnerScript>().extraTimeToSpawn - 1)) {
            // Iron is paid only while timeToSpawn is within one second of extraTimeToSpawn or
            // above it. The damage value is truncated toward zero, so a damage of 7.9 pays 7.
            GMS.Iron += (int)(selfTower.damage);

            GetExperience();
        }
    }

    //Uses exponential function (2^n)
    public void Upgrade() {
        //experience deduction
        selfTower.experience = selfTower.experience - Mathf.Pow(2,(selfTower.level - 1)) * (100);

        // Damage compounds at 20% per level: 10 becomes 12 and then 14.4. Range on aura towers
        // also grows, because RangeFromDamage derives range from damage.
        selfTower.damage *= 1.2f;

        //level up change
        selfTower.level += 1;
    }

    public void SkillUpgrade() {
        // Both the cost and the Iron check use the value truncated to int. The level gate doubles
        // with each skill level: level 1 is needed at skill 0, level 2 at skill 1, level 4 at
        // skill 2.
        if (GMS.Iron >= (int)GetUpgradeCost() && 
            selfTower.level >= Mathf.Pow(2, selfTower.skillLevel)
        ) {
            GMS.Iron -= (int)GetUpgradeCost();
            selfTower.skillLevel += 1;

            //if tower have skill - active or passive - Invoke it
            if (selfTower.skillName != "") {
                // Every successful upgrade adds another 0.1 s repeat of the same method without
                // cancelling the earlier ones, so the calls per tick grow by one with each
                // upgrade. skillName must name a parameterless method, such as RepeatingShot.
                InvokeRepeating(selfTower.skillName, 0, 0.1f);
            }
        }

    }

    /// <summary>
    /// The first branch formats rate with two decimals and the second with one. Rate is shown as
    /// shots per second, 1 / cooldown, and as "-" when cooldown is 0 or less.
    /// </summary>
    public string GetTowerInformation() {
        if (selfTower.hasActiveSkill)
            return  "Level: " + selfTower.level + "(" + (Mathf.Pow(2,(selfTower.level - 1)) * (100)) + ")" +
                    "\nExp: " + (int)(selfTower.experience) + 
                    "\nDamage: " + ((selfTower.damage > 0) ? selfTower.damage.ToString("0.0") : "-") +
                    "\nRate: " + ((selfTower.cooldown > 0) ? (1f/selfTower.cooldown).ToString("0.00") : "-") +
                    "\nRange: " + ((selfTower.range > 0) ? selfTower.range.ToString("0.0") : "-") +
                    "\nSkill Level: " + selfTower.skillLevel + 
                    "\nLevel to up: " + Mathf.Pow(2,selfTower.skillLevel) + 
                    "\nUpgrade Cost: " + ((int)GetUpgradeCost()) + 
                    "\nSkill CD: " + (selfTower.currSkillCooldown.ToString("0.00"));

        return  "Level: " + selfTower.level + "(" + (Mathf.Pow(2,(selfTower.level - 1)) * (100)) + ")" +
                "\nExp: " + (int)(selfTower.experience) + 
                "\nDamage: " + ((selfTower.damage > 0) ? selfTower.damage.ToString("0.0") : "-") +
                "\nRate: " + ((selfTower.cooldown > 0) ? (1f/selfTower.cooldown).ToString("0.0") : "-") +
                "\nRange: " + ((selfTower.range > 0) ? selfTower.range.ToString("0.0") : "-");
    }

    public float GetUpgradeCost() {
        // With skillLevel 0 the cost is 0. With price 50 and skillLevel 3 it is 300.
        return (selfTower.price * selfTower.skillLevel * 2);
    }

    void RepeatingShot() {
        StartCoroutine(RepeatShot(5));
    }

    IEnumerator RepeatShot(int n) {
        // The cooldown is checked once, so calls made during an active burst do nothing. The loop
        // runs 5 * (skillLevel - 1) times: none at skill 1, ten at skill 3, each pass 0.3 s apart.
        if (CanUseSkill()) {
            selfTower.currSkillCooldown = selfTower.skillCooldown;
            for (int i = 0; i < n * (selfTower.skillLevel - 1); i++) {
                //"Recharge User"
                selfTower.currCooldown = 0;
                yield return new WaitForSeconds(0.3f);
            }
        }
    }

    /// <summary>
    /// Multiplies cooldown by power and later divides by the same power, so overlapping boosts
    /// restore the base value only when they unwind in order. With power 0.8 and cooldown 1.0 the
    /// cooldown goes to 0.8 and then back to 1.0 after the duration. Each Gunner shot starts
    /// another coroutine, so boosts stack: two live boosts give 1.0 * 0.8 * 0.8 = 0.64.
    /// </summary>
    public IEnumerator BoostTowerRate(float power, float duration) {
        //power of upgrade
        selfTower.cooldown *= power;
        //when shooting, timer works
        yield return new WaitForSeconds(duration);
        //total timer works
        selfTower.cooldown /= power;
    }

    /// <summary>
    /// Uses a strict less-than on range, while targeting uses less-than-or-equal. Experience is
    /// gained once per enemy slowed, so more enemies in range level the tower faster.
    /// </summary>
    public void FreezingAura(float range, float duration, float slowValue) {
        //collect targets into list
        List<GameObject> enemies = new List<GameObject>();
        foreach (GameObject el in GameObject.FindGameObjectsWithTag("Enemy")) {
            //calculate distance
            float newDistance = Vector2.Distance(transform.position, el.transform.position);
            //checking which is in range
            if (newDistance < range) {
                enemies.Add(el);
            }
        }

        //use skill
        foreach (GameObject el in enemies) {
            el.GetComponent<EnemyScript>().StartSlow(duration, slowValue);

            GetExperience();
        }
    }

    /// <summary>
    /// Each repeat rotates the sprite 15 degrees, slows for 1 s with factor 0.97 and then
    /// recalculates range. The slow uses the range from before this tick's recalculation.
    /// </summary>
    public void FridgeAura() {
        transform.Rotate(0f,0f,15f);
        FreezingAura(selfTower.range, 1f, 0.97f);
        RangeFromDamage(6f,4f);
    }

    public void GetExperience() {
        selfTower.experience += selfTower.damage;
        if (selfTower.experience >= (Mathf.Pow(2,(selfTower.level - 1)) * (100))) {
            //level up function with experience deduction
            Upgrade();
        }
    }

    public void RangeFromDamage(float b, float a) {
        // With damage 10, b 6 and a 4, range is (10 + 6) / 4 = 4.0. Any range set elsewhere is
        // overwritten on the next aura tick.
        selfTower.range = (selfTower.damage + b) / a;

        //Changing Range without adding new field
        rangeTower.GetComponent<TowerRangeScript>().SetScale();
    }

    public void WatcherAura() {
        //Rotation
        transform.Rotate(0f,0f,15f);
        //passive skill is in ScanningAura
            //use it and buff it by adding skillLevel
        ScanningAura(selfTower.range, 1f);

        RangeFromDamage(6f,5f);
    }

    public void ScanningAura(float range, float duration) {
        //collect targets into list
        List<GameObject> enemies = new List<GameObject>();
        foreach (GameObject el in GameObject.FindGameObjectsWithTag("Enemy")) {
            //calculate distance
            float newDistance = Vector2.Distance(transform.position, el.transform.position);
            //checking which is in range
            if (newDistance < range) {
                enemies.Add(el);
            }
        }

        //use passive skill
        foreach (GameObject el in enemies) {
            //visibility from invisible unit
            if (!el.GetComponent<EnemyScript>().selfEnemy.currTargeting) {
                el.GetComponent<EnemyScript>().StartBeVisible(duration);
            }

            //armor reduction
            if (selfTower.skillLevel > 1) {
                // The armor factor is 1 - damage/100 * (skillLevel - 1). With damage 10 at skill 3
                // it is 0.8. It turns negative once damage * (skillLevel - 1) exceeds 100.
                el.GetComponent<EnemyScript>().StartDisarmor(duration, 1f - ((selfTower.damage / 100f) * (selfTower.skillLevel - 1)));
            }

            GetExperience();
        }
    }
}
