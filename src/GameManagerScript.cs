/*
 * Runs the game's top-level flow: menu buttons, starting a campaign level or a sandbox game, the
 * per-frame HUD, and returning to the menu when a level ends. A static Instance is set in Awake
 * for other scripts to reach. Starting a game configures the spawner, lives and iron and then sets
 * canSpawn; ToMenu tears down the board, stops the spawner and clears canSpawn, and EndLevel calls
 * it before showing a result panel. Campaign progress is a count of completed levels, loaded and
 * saved through SaveLoadManager.
 */
using UnityEngine;
using UnityEngine.UI;

public class GameManagerScript : MonoBehaviour
{
    /// <summary>
    /// Values are cast to int and compared with the spawner's currGamemode.
    /// </summary>
    private enum gamemode
    {
        SandBox, // 0
        Campaign // 1
    }

    /// <summary>
    /// Enum members must be integral, so the multipliers are kept as percents and divided by 100f
    /// where used: Mid 115 gives 1.15.
    /// </summary>
    private enum difficult
    {
        Easy = 110,
        Mid = 115,
        Hard = 120
    }

    /// <summary>
    /// Assigned in Awake; if several instances exist, the last one to wake is the one stored.
    /// </summary>
    public static GameManagerScript Instance;

    public GameObject shopUnitPrefab;
    public GameObject chooseLevelPanel;
    public GameObject Menu;
    public GameObject infoPrefab;

    public Text currDifficultText;

    public Text IronTxt;
    public Text LiveTxt;
    public Text timeToNextWave;
    public Text countWave;

    public int Iron;
    public int Live;
    /// <summary>
    /// Eight per-game counters, zeroed by ToMenu.
    /// </summary>
    public int[] experience = new int[8];
    public int countOfCompletedLevels;
    /// <summary>
    /// Starts at the Mid value 1.15 and is overwritten by ChooseDifficult.
    /// </summary>
    public float currDifficult = 1.15f;

    /// <summary>
    /// Set only by StartGame and StartSandBoxGame and cleared by ToMenu; ShopUnitCreate opens the
    /// unit shop only while it is true.
    /// </summary>
    public bool canSpawn = false;

    private void Awake()
    {
        Instance = this;
    }

    /// <summary>
    /// Looks up the spawner every frame; with no EnemySpawnerScript in the scene FindObjectOfType
    /// returns null and the member access throws.
    /// </summary>
    private void Update()
    {
        // The cast truncates toward zero: 7.8 seconds shows as 7, and anything under 1 becomes 0.
        int time = (int)FindObjectOfType<EnemySpawnerScript>().timeToSpawn;
        // Sandbox shows spawnCount; campaign shows waveNumber.
        int currWave = (FindObjectOfType<EnemySpawnerScript>().currGamemode == (int)gamemode.SandBox) ? FindObjectOfType<EnemySpawnerScript>().spawnCount : FindObjectOfType<EnemySpawnerScript>().waveNumber;
        countWave.text = "Wave: " + currWave;
        // Under 1 second shows the arrival text, 1 to 9 shows a countdown, 10 or more shows
        // nothing.
        if (time < 1)
        {
            timeToNextWave.text = "Enemies are coming";
        }
        else if (time < 10)
        {
            timeToNextWave.text = "Next wave in: " + time;
        }
        else
        {
            timeToNextWave.text = "";
        }
        IronTxt.text = Iron.ToString();
        LiveTxt.text = Live.ToString();
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            ToMenu();
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            ShopUnitCreate();
        }
    }

    /// <summary>
    /// countOfCompletedLevels must be loaded before ChooseDifficult, whose label prints it; each
    /// press also resets the difficulty to Mid.
    /// </summary>
    public void PlayButton()
    {
        chooseLevelPanel.SetActive(true);
        FindObjectOfType<SaveLoadManager>().LoadGame();
        countOfCompletedLevels = FindObjectOfType<SaveLoadManager>().save;
        ChooseDifficult(1);
        Menu.SetActive(false);
    }

    /// <summary>
    /// Zeroes and saves progress, then reruns PlayButton so the label reloads and shows 0 passed
    /// levels.
    /// </summary>
    public void ClearSaveButton()
    {
        FindObjectOfType<SaveLoadManager>().save = 0;
        FindObjectOfType<SaveLoadManager>().SaveGame();
        PlayButton();
    }

    public void StartGame(int levelNumber)
    {
        // A level opens only when every earlier one is completed: with 2 completed, level 3 passes
        // (2 < 2 is false) and level 4 is refused with a message.
        if (countOfCompletedLevels < levelNumber - 1)
        {
            GameObject infoText = Instantiate(infoPrefab);
            infoText.transform.SetParent(GameObject.Find("Canvas").transform, false);
            infoText.GetComponent<InfoScript>().TowerInformation.text = $"I'm so sorry!\nYou can't play level {levelNumber} before comlete level {countOfCompletedLevels + 1}!";
        }
        else
        {
            FindObjectOfType<LevelManagerScript>().levelNumber = levelNumber;
            FindObjectOfType<LevelManagerScript>().CreateLevel();
            // Campaign waits 3 seconds before the first spawn, sandbox 5.
            FindObjectOfType<EnemySpawnerScript>().timeToSpawn = FindObjectOfType<EnemySpawnerScript>().extraTimeToSpawn = 3;
            FindObjectOfType<EnemySpawnerScript>().spawnCount = 0;
            FindObjectOfType<EnemySpawnerScript>().waveNumber = 0;
            FindObjectOfType<EnemySpawnerScript>().currGamemode = (int)gamemode.Campaign;
            chooseLevelPanel.SetActive(false);
            // Index 14 is the fifteenth line of the level text; Split() breaks it on whitespace,
            // token 1 gives lives and token 2 iron. A missing line or a non-numeric token throws
            // here, after the level is built and before canSpawn is set.
            string[] levelText = FindObjectOfType<LevelManagerScript>().LoadLevelText(levelNumber);
            Live = int.Parse(levelText[14].Split()[1]);
            Iron = int.Parse(levelText[14].Split()[2]);
            canSpawn = true;
        }
    }

    /// <summary>
    /// Sandbox always uses level 1's layout with a fixed 10 lives and 80 iron.
    /// </summary>
    public void StartSandBoxGame()
    {
        FindObjectOfType<LevelManagerScript>().levelNumber = 1;
        FindObjectOfType<LevelManagerScript>().CreateLevel();
        FindObjectOfType<EnemySpawnerScript>().timeToSpawn = FindObjectOfType<EnemySpawnerScript>().extraTimeToSpawn = 5;
        FindObjectOfType<EnemySpawnerScript>().spawnCount = 0;
        FindObjectOfType<EnemySpawnerScript>().waveNumber = 0;
        FindObjectOfType<EnemySpawnerScript>().currGamemode = (int)gamemode.SandBox;
        chooseLevelPanel.SetActive(false);
        Live = 10;
        Iron = 80;
        canSpawn = true;
    }

    public void QuitButton()
    {
        Application.Quit();
    }

    private void ToMenu()
    {
        FindObjectOfType<EnemySpawnerScript>().StopAllCoroutines();
        foreach (CellScript cellScr in FindObjectsOfType<CellScript>())
            Destroy(cellScr.gameObject);
        foreach (TowerScript towerScr in FindObjectsOfType<TowerScript>())
            Destroy(towerScr.gameObject);
        foreach (EnemyScript enemyScr in FindObjectsOfType<EnemyScript>())
            Destroy(enemyScr.gameObject);
        foreach (UnitScript unitScr in FindObjectsOfType<UnitScript>())
            Destroy(unitScr.gameObject);
        FindObjectOfType<EnemySpawnerScript>().StopAllCoroutines();
        FindObjectOfType<EnemySpawnerScript>().CancelInvoke();
        Menu.SetActive(true);
        canSpawn = false;
        // Each panel is closed only if one is found, since FindObjectOfType returns null when none
        // exists.
        if (FindObjectOfType<UpgradeTowerScript>())
        {
            FindObjectOfType<UpgradeTowerScript>().Close();
        }
        if (FindObjectOfType<InfoScript>())
        {
            FindObjectOfType<InfoScript>().Close();
        }
        if (FindObjectOfType<ShopScript>())
        {
            FindObjectOfType<ShopScript>().CloseShop();
        }
        if (FindObjectOfType<ShopUnitScript>())
        {
            FindObjectOfType<ShopUnitScript>().CloseShop();
        }
        // Clears the experience counters so the next game starts from zero.
        for (int i = 0; i < experience.Length; i++)
            experience[i] = 0;
    }

    /// <summary>
    /// Live must stay above the damage: Live 5 and Count 2 leave 3, but Live 3 and Count 3 end the
    /// level as a loss without lowering Live.
    /// </summary>
    public void MinusLive(int Count)
    {
        if (Live > Count)
            Live -= Count;
        else
            EndLevel((int)results.lose);
    }

    /// <summary>
    /// Opens the unit shop only when no tower shop, upgrade panel or unit shop is open and a game
    /// is running, so these panels do not stack.
    /// </summary>
    public void ShopUnitCreate()
    {
        if ((FindObjectsOfType<ShopScript>().Length == 0 && FindObjectsOfType<UpgradeTowerScript>().Length == 0 && FindObjectsOfType<ShopUnitScript>().Length == 0) && Instance.canSpawn)
        {
            GameObject Shop = Instantiate(shopUnitPrefab);
            Shop.transform.SetParent(GameObject.Find("Canvas").transform, false);
        }
    }

    public void EndLevel(int result)
    {
        // ToMenu runs first, so the result panel is created after the board is cleared, above the
        // menu.
        ToMenu();
        GameObject infoText = Instantiate(infoPrefab);
        infoText.transform.SetParent(GameObject.Find("Canvas").transform, false);

        if (FindObjectOfType<EnemySpawnerScript>().currGamemode == (int)gamemode.Campaign)
        {
            if (result == (int)results.lose)
            {
                // The exact float comparisons match because ChooseDifficult stores these same
                // expressions; if currDifficult holds any other value, no message text is
                // assigned.
                if (currDifficult == (int)difficult.Easy / 100f) infoText.GetComponent<InfoScript>().TowerInformation.text = "I'm so sorry!\nYou lose level " + FindObjectOfType<LevelManagerScript>().levelNumber + " at Easy difficult!";
                else if (currDifficult == (int)difficult.Mid / 100f) infoText.GetComponent<InfoScript>().TowerInformation.text = "I'm so sorry!\nYou lose level " + FindObjectOfType<LevelManagerScript>().levelNumber + " at Medium difficult!";
                else if (currDifficult == (int)difficult.Hard / 100f) infoText.GetComponent<InfoScript>().TowerInformation.text = "I'm so sorry!\nYou lose level " + FindObjectOfType<LevelManagerScript>().levelNumber + " at Hard difficult!";
                return;
            }
            else
            {
                // Max keeps progress from dropping: with 3 completed, winning level 2 leaves 3,
                // while winning level 4 makes it 4.
                countOfCompletedLevels = Mathf.Max(countOfCompletedLevels, FindObjectOfType<LevelManagerScript>().levelNumber);
                FindObjectOfType<SaveLoadManager>().save = countOfCompletedLevels;
                FindObjectOfType<SaveLoadManager>().SaveGame();
                if (currDifficult == (int)difficult.Easy / 100f) infoText.GetComponent<InfoScript>().TowerInformation.text = "Congratulations!\nYou have completed level " + FindObjectOfType<LevelManagerScript>().levelNumber + " at Easy difficult!";
                else if (currDifficult == (int)difficult.Mid / 100f) infoText.GetComponent<InfoScript>().TowerInformation.text = "Congratulations!\nYou have completed level " + FindObjectOfType<LevelManagerScript>().levelNumber + " at Medium difficult!";
                else if (currDifficult == (int)difficult.Hard / 100f) infoText.GetComponent<InfoScript>().TowerInformation.text = "Congratulations!\nYou have completed level " + FindObjectOfType<LevelManagerScript>().levelNumber + " at Hard difficult!";
                return;
            }
        }

        // Reached only outside campaign mode; result is not read here, and spawnCount is reported
        // as the number of waves completed.
        if (currDifficult == (int)difficult.Easy / 100f) infoText.GetComponent<InfoScript>().TowerInformation.text = "Congratulations!\nYou have completed " + FindObjectOfType<EnemySpawnerScript>().spawnCount + " waves at Easy difficult!";
        else if (currDifficult == (int)difficult.Mid / 100f) infoText.GetComponent<InfoScript>().TowerInformation.text = "Congratulations!\nYou have completed " + FindObjectOfType<EnemySpawnerScript>().spawnCount + " waves at Medium difficult!";
        else if (currDifficult == (int)difficult.Hard / 100f) infoText.GetComponent<InfoScript>().TowerInformation.text = "Congratulations!\nYou have completed " + FindObjectOfType<EnemySpawnerScript>().spawnCount + " waves at Hard difficult!";
    }

    /// <summary>
    /// 0, 1 and 2 select Easy, Mid and Hard (1.10, 1.15, 1.20); any other value leaves the
    /// difficulty and label unchanged.
    /// </summary>
    public void ChooseDifficult(int i)
    {
        switch (i)
        {
            case 0:
                currDifficult = (int)difficult.Easy / 100f;
                currDifficultText.text = "Passed levels: " + countOfCompletedLevels + "\nCurrent difficult is: Easy";
                break;
            case 1:
                currDifficult = (int)difficult.Mid / 100f;
                currDifficultText.text = "Passed levels: " + countOfCompletedLevels + "\nCurrent difficult is: Mid";
                break;
            case 2:
                currDifficult = (int)difficult.Hard / 100f;
                currDifficultText.text = "Passed levels: " + countOfCompletedLevels + "\nCurrent difficult is: Hard";
                break;
        }
    }
}
