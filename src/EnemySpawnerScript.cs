/*
 * Starts enemy waves on a countdown: sandbox waves of random enemies that grow by one each wave,
 * or campaign waves read from the level text. Update lowers timeToSpawn while spawning is allowed
 * and calls StartNewWave at zero, which restarts the timer and launches a spawn coroutine. Each
 * coroutine opens the next-wave button when done; after the last campaign wave, the level is won
 * once no enemies remain.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using UnityEngine;
using UnityEngine.UI;

public class EnemySpawnerScript : MonoBehaviour
{
    private LevelManagerScript LMS;

    /// <summary>
    /// Seconds between waves; sandbox adds 2 each wave, campaign reads it from the level text.
    /// </summary>
    public float extraTimeToSpawn = 5f;
    /// <summary>
    /// Raised before each campaign wave reads its line, so starting at 1 the first wave reads line
    /// index 16.
    /// </summary>
    public int waveNumber = 1;
    public float timeToSpawn;
    public bool autostart;
    private GameControllerScript gcs;
    /// <summary>
    /// Number of sandbox waves started; after its own increment, each wave spawns that many
    /// enemies.
    /// </summary>
    public int spawnCount;

    public int currGamemode;

    enum difficult
    {
        Easy = 110,
        Mid = 115,
        Hard = 120
    }

    enum gamemode
    {
        SandBox,
        Campaign
    }
    public GameObject enemyPrefab;
    public GameObject nextWaveButton;
    public GameObject autostartNewWaveButton;
    //----------------------------------------------
    void Start()
    {
        timeToSpawn = extraTimeToSpawn;
        gcs = FindObjectOfType<GameControllerScript>();
        LMS = FindObjectOfType<LevelManagerScript>();
    }
    //----------------------------------------------
    void Update()
    {
        // The countdown runs only while the game manager allows spawning; otherwise the next-wave
        // button is hidden.
        if (GameManagerScript.Instance.canSpawn == true)
        {
            if (timeToSpawn <= 0f)
            {
                StartNewWave();
            }
            timeToSpawn -= Time.deltaTime;
        }
        else
        {
            nextWaveButton.SetActive(false);
        }
        // Autostart fires once a wave finishes spawning and opens the button; StartNewWave closes
        // it again when it starts a wave.
        if(nextWaveButton.activeSelf == true && autostart == true)
        {
            StartNewWave();
        }
    }
    IEnumerator RandomSpawnEnemy(int enemyCount)
    {
        // With StartNewWave passing spawnCount + 1, this increment makes wave n spawn n enemies,
        // with a 1.2 second pause before each.
        spawnCount++;
        for (int i = 0; i < enemyCount; i++)
        {
            yield return new WaitForSeconds(1.2f);

            GameObject enemy = Instantiate(enemyPrefab);
            enemy.transform.SetParent(gameObject.transform, false);
            // Random.Range excludes its upper bound: with 6 enemy kinds and 3 to spawn, indices 0
            // to 2 are picked.
            enemy.GetComponent<EnemyScript>().selfEnemy = gcs.AllEnemies[UnityEngine.Random.Range(0, Math.Min(gcs.AllEnemies.Count - 1, enemyCount))];
            enemy.GetComponent<Animator>().SetLayerWeight(enemy.GetComponent<EnemyScript>().selfEnemy.type, 1f);
            enemy.GetComponent<EnemyScript>().selfEnemy.health = enemy.GetComponent<EnemyScript>().selfEnemy.maxHealth *= (float)Math.Pow(FindObjectOfType<GameManagerScript>().currDifficult, enemyCount);
            enemy.GetComponent<EnemyScript>().selfEnemy.damage *= (float)Math.Pow(FindObjectOfType<GameManagerScript>().currDifficult, enemyCount);
            Transform firstWayPoint = LMS.wayPoints[0].transform;
            enemy.transform.position = new Vector3(firstWayPoint.position.x - firstWayPoint.GetComponent<SpriteRenderer>().bounds.size.x, firstWayPoint.position.y - firstWayPoint.GetComponent<SpriteRenderer>().bounds.size.y / 2);
        }
        nextWaveButton.GetComponent<NextWaveButtonScript>().OpenButton();

    }
    IEnumerator SpawnEnemy()
    {
        waveNumber++;
        // Wave lines are whitespace-separated: enemy count, wave delay in seconds, then per enemy
        // an AllEnemies index and a pause in tenths of a second. For example, 2 30 3 15 4 5 spawns
        // index 3, waits 1.5 s, spawns index 4, waits 0.5 s.
        var campaignWave = LMS.LoadLevelText(LMS.levelNumber)[14 + waveNumber];
        int enemyCount = int.Parse(campaignWave.Split()[0]);
        Debug.Log(enemyCount.ToString());
        for (int i = 0; i < enemyCount; i++)
        {
            GameObject enemy = Instantiate(enemyPrefab);
            enemy.transform.SetParent(gameObject.transform, false);
            enemy.GetComponent<EnemyScript>().selfEnemy = gcs.AllEnemies[int.Parse(campaignWave.Split()[(i + 1) * 2])];
            enemy.GetComponent<EnemyScript>().selfEnemy.health = enemy.GetComponent<EnemyScript>().selfEnemy.maxHealth *= (float)Math.Pow(FindObjectOfType<GameManagerScript>().currDifficult, waveNumber);
            enemy.GetComponent<EnemyScript>().selfEnemy.damage *= (float)Math.Pow(FindObjectOfType<GameManagerScript>().currDifficult, waveNumber);
            enemy.GetComponent<Animator>().SetLayerWeight(enemy.GetComponent<EnemyScript>().selfEnemy.type, 1f);
            Transform firstWayPoint = LMS.wayPoints[0].transform;
            enemy.transform.position = new Vector3(firstWayPoint.position.x - firstWayPoint.GetComponent<SpriteRenderer>().bounds.size.x, firstWayPoint.position.y - firstWayPoint.GetComponent<SpriteRenderer>().bounds.size.y / 2);
            yield return new WaitForSeconds(float.Parse(campaignWave.Split()[(i + 1) * 2 + 1]) / 10);
        }
        nextWaveButton.GetComponent<NextWaveButtonScript>().OpenButton();
    }
    //--------------------Buttons--------------------
    public void StartNewWave()
    {
        if (GameManagerScript.Instance.canSpawn == true)
        {
            if (currGamemode == (int)gamemode.SandBox)
            {
                nextWaveButton.GetComponent<NextWaveButtonScript>().CloseButton();
                // Each sandbox wave lengthens the gap by 2 seconds: 7, 9, 11 and so on from the
                // default 5.
                extraTimeToSpawn += 2f;
                StartCoroutine(RandomSpawnEnemy(spawnCount + 1));
                timeToSpawn = extraTimeToSpawn;
            }
            else
            {
                // Token 0 at index 14 caps the waves: they start while it exceeds waveNumber, so a
                // value of 3 gives two waves, at indices 16 and 17.
                if (Int32.Parse(LMS.LoadLevelText(LMS.levelNumber)[14].Split()[0]) > waveNumber)
                {
                    nextWaveButton.GetComponent<NextWaveButtonScript>().CloseButton();
                    // Read before SpawnEnemy raises waveNumber, so 15 + waveNumber is the same
                    // line the coroutine then spawns from.
                    extraTimeToSpawn = Int32.Parse(LMS.LoadLevelText(LMS.levelNumber)[15 + waveNumber].Split()[1]);
                    StartCoroutine(SpawnEnemy());
                    timeToSpawn = extraTimeToSpawn;
                }
                else
                {
                    // Update calls this every frame after the last wave, so the check is cancelled and
                    // added again: one invoke checks at once, each frame. The level ends only when no
                    // EnemyScript remains.
                    CancelInvoke("TryEndLevel");
                    InvokeRepeating("TryEndLevel", 0f, 100f);
                }
            }
        }
    }
    public void TryEndLevel()
    {
        // Counts every EnemyScript in the scene, including enemies spawned by other enemies.
        if (FindObjectsOfType<EnemyScript>().Length == 0)
        {
            FindObjectOfType<GameManagerScript>().EndLevel((int)results.win);
        }
    }
    public void StartNewWaveButton()
    {
        nextWaveButton.GetComponent<NextWaveButtonScript>().CloseButton();
        // Lets Update start the next wave one second later instead of waiting out the countdown.
        timeToSpawn = 1f;
    }
    public void AutostartNewWaveButton()
    {
        if (autostart == false)
        {
            // Translucent green marks autostart on, translucent red marks it off.
            autostartNewWaveButton.GetComponent<Image>().color = new Color(0f, 1f, 0f, 100f / 255f);
            autostart = true;
        }
        else
        {
            autostart = false;
            autostartNewWaveButton.GetComponent<Image>().color = new Color(1f, 0f, 0f, 100f / 255f);
        }
    }
}
