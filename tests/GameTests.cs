/*
 * Plays the game end to end by sending text commands (click, cell, key, item, wait, show) to a
 * Host and reading what it writes to the console. Each test gets a fresh Host and an empty
 * temporary save folder, and some build a new Host mid-test to stand for a restart that reads back
 * the saved file. Until steps frames one at a time for conditions that have no fixed time. Tests
 * run one after another because they share the redirected console, GameManagerScript.Instance and
 * Application.persistentDataPath.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Plays the game through the example's scene and commands, with the save file in a temporary
/// folder.
/// </summary>
public class GameTests : IDisposable
{
    /// <summary>
    /// Collects everything the host prints, including the screen dumped by show and messages such
    /// as "no button X on screen".
    /// </summary>
    readonly StringWriter output = new StringWriter();
    /// <summary>
    /// Not readonly because tests replace it to start the game again against the same save folder.
    /// </summary>
    Host host;

    public GameTests()
    {
        // Each test gets a new empty folder, so no progress saved by another test is seen and play
        // starts at zero passed levels.
        Application.persistentDataPath = Directory.CreateTempSubdirectory().FullName;
        Console.SetOut(output);
        host = new Host();
    }

    /// <summary>
    /// Points the console back at standard output once the test ends.
    /// </summary>
    public void Dispose() => Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });

    /// <summary>
    /// Commands run in order on whichever host is current, so a replaced host receives the commands
    /// that follow.
    /// </summary>
    void Run(params string[] commands)
    {
        foreach (string command in commands)
            host.Do(command);
    }

    string Show()
    {
        // The buffer is emptied first so the result holds only this screen; a check of an earlier
        // host message through output.ToString() must therefore come before the next Show.
        output.GetStringBuilder().Clear();
        host.Do("show");
        return output.ToString();
    }

    // Runs frames until the condition holds, failing after the given game time.
    void Until(Func<bool> condition, float seconds = 40f)
    {
        // The condition is checked before each frame, so it costs nothing when already true; with
        // a deltaTime of 0.02 the default 40 seconds allows 2000 frames.
        for (int i = 0; i < seconds / Time.deltaTime && !condition(); i++)
            Engine.Frame();
        // Checked once more so a timeout fails here instead of passing silently.
        Assert.True(condition());
    }

    static GameManagerScript Game => GameManagerScript.Instance;
    static T[] All<T>() where T : Object => Object.FindObjectsOfType<T>();
    /// <summary>
    /// Matches on selfEnemy.name, the enemy's data record, not on the object's own name.
    /// </summary>
    static EnemyScript[] Enemies(string name) => All<EnemyScript>().Where(e => e.selfEnemy.name == name).ToArray();
    /// <summary>
    /// First throws if no template has that name, failing the test.
    /// </summary>
    static Enemy Template(string name) => Object.FindObjectOfType<GameControllerScript>().AllEnemies.First(e => e.name == name);

    /// <summary>
    /// Writes the passed-level count straight into the save file; it must happen before "click
    /// Play" for the panel to show it.
    /// </summary>
    void SaveProgress(int levels)
    {
        Object.FindObjectOfType<SaveLoadManager>().save = levels;
        Object.FindObjectOfType<SaveLoadManager>().SaveGame();
    }

    [Fact]
    public void PlayOpensTheLevelPanelWithProgressAndDifficulty()
    {
        Run("click Play");
        Assert.Contains("Difficulty: Passed levels: 0 / Current difficult is: Mid", Show());
        Assert.False(Game.Menu.activeSelf);
        Run("click Easy");
        Assert.Contains("Current difficult is: Easy", Show());
        // Easy stores a multiplier of 1.1 and Hard one of 1.2 in currDifficult.
        Assert.Equal(1.1f, Game.currDifficult);
        Run("click Hard");
        Assert.Contains("Current difficult is: Hard", Show());
        Assert.Equal(1.2f, Game.currDifficult);
    }

    [Fact]
    public void ClearSaveSetsProgressToZero()
    {
        SaveProgress(3);
        Run("click Play");
        Assert.Contains("Passed levels: 3", Show());
        Run("click ClearSave");
        Assert.Contains("Passed levels: 0", Show());
        // A new host starts again from the save file in the same folder, so this checks that
        // clearing was written to disk.
        host = new Host();
        Run("click Play");
        Assert.Contains("Passed levels: 0", Show());
    }

    [Fact]
    public void ALockedLevelIsRefusedAndLevel1StartsWithItsFile()
    {
        Run("click Play", "click Level2");
        // With zero levels passed, level 2 is refused and no spawning starts.
        Assert.Contains("You can't play level 2 before comlete level 1!", Show());
        Assert.False(Game.canSpawn);
        Run("click OK", "click Level1");
        Assert.True(Game.canSpawn);
        Assert.Equal(10, Game.Live);
        Assert.Equal(100, Game.Iron);
        // The level file builds a grid of 12 by 14 cells.
        Assert.Equal(12 * 14, All<CellScript>().Length);
    }

    [Fact]
    public void Level1PlayedThroughIsWonAndSaved()
    {
        Run("click Play", "click Level1", "wait 4.6");
        // With no towers built, the first 4.6 seconds bring exactly three Bugs.
        Assert.Equal(new[] { "Bug", "Bug", "Bug" }, All<EnemyScript>().Select(e => e.selfEnemy.name));
        Until(() => Enemies("Ghoul").Length == 2, 10f);
        Until(() => Enemies("Cyber").Length == 1, 11f);
        Until(() => !Game.canSpawn);
        Assert.Contains("Congratulations! / You have completed level 1 at Medium difficult!", Show());
        // Six of the ten lives are lost to enemies that reach the goal.
        Assert.Equal(4, Game.Live);
        // Winning level 1 unlocks level 2 in the same session.
        Run("click OK", "click Play", "click Level2");
        Assert.True(Game.canSpawn);
        host = new Host();
        Run("click Play");
        Assert.Contains("Passed levels: 1", Show());
    }

    [Fact]
    public void ALevelIsLostWhenEnemiesAtTheGoalTakeTheLastLife()
    {
        SaveProgress(1);
        Run("click Play", "click Level2");
        // With nothing built, enemies reaching the goal take all lives.
        Until(() => !Game.canSpawn);
        Assert.Contains("I'm so sorry! / You lose level 2 at Medium difficult!", Show());
        Assert.True(Game.Menu.activeSelf);
        Assert.Empty(All<EnemyScript>());
    }

    [Fact]
    public void SandboxWavesGrow()
    {
        Run("click Play", "click Sandbox", "wait 6.5");
        // The first Sandbox wave's Bug has 1.15 times the template's max health, matching the 1.15
        // to the power of the wave number used in EnemiesSplitExplodeAndCallInsects.
        Assert.Equal(Template("Bug").maxHealth * 1.15f, Assert.Single(All<EnemyScript>()).selfEnemy.maxHealth, 0.001f);
        Assert.Contains("Wave: Wave: 1", Show());
        Run("wait 8");
        Assert.Equal(2, All<EnemyScript>().Length);
        // One Bug has reached the goal by now, leaving nine lives.
        Assert.Equal(9, Game.Live);
        string screen = Show();
        Assert.Contains("Wave: Wave: 2", screen);
        Assert.Contains("Countdown: Next wave in: 6", screen);
    }

    [Fact]
    public void NextWaveComesAfterASecondAndAutostartStartsWaves()
    {
        EnemySpawnerScript spawner = Object.FindObjectOfType<EnemySpawnerScript>();
        Run("click Play", "click Sandbox", "click NextWave");
        // NextWave is hidden before the first wave, so the host reports it and nothing happens.
        Assert.Contains("no button NextWave on screen", output.ToString());
        Run("wait 6.5", "click NextWave", "wait 0.9");
        // NextWave spawns the next wave between 0.9 and 1.1 seconds after the click.
        Assert.Equal(1, spawner.spawnCount);
        Run("wait 0.2");
        Assert.Equal(2, spawner.spawnCount);
        Run("click Autostart");
        // A green channel of 1 on the button's image marks autostart as on.
        Assert.Equal(1f, spawner.autostartNewWaveButton.GetComponent<Image>().color.g);
        Until(() => spawner.spawnCount == 3, 3f);
        Until(() => spawner.spawnCount == 4, 4f);
    }

    [Fact]
    public void TheTowerShopBuildsAndCharges()
    {
        Run("click Play", "click Level1", "cell 1 3");
        // Clicking a second cell keeps a single shop open.
        Assert.Single(All<ShopScript>());
        Run("cell 2 3");
        Assert.Single(All<ShopScript>());
        Run("item 4 enter");
        Assert.Contains("Text: Name: Rockey", Show());
        Run("item 4 exit");
        Assert.DoesNotContain("Name: Rockey", Show());
        Run("item 1 enter", "item 1 click");
        Assert.Equal("Gunner", Assert.Single(All<TowerScript>()).selfTower.name);
        // Gunner costs 10 iron, and buying closes both the shop and its info panel.
        Assert.Equal(90, Game.Iron);
        Assert.Empty(All<ShopScript>());
        Assert.Empty(All<InfoScript>());
        Run("cell 2 3", "key 2");
        // Key 2 buys from the open shop for 15 iron.
        Assert.Equal(75, Game.Iron);
        Run("cell 3 3", "key 7");
        Assert.Equal(2, All<TowerScript>().Length);
        // Key 7 builds nothing and spends nothing.
        Assert.Equal(75, Game.Iron);
        // After Tab and clicks on two more cells, neither the tower shop nor an upgrade menu is
        // left open.
        Run("key Tab", "cell 0 4", "cell 3 4");
        Assert.Empty(All<ShopScript>());
        Assert.Empty(All<UpgradeTowerScript>());
    }

    [Fact]
    public void TowersHitKillPayAndLevelUp()
    {
        Run("click Play", "click Level1", "cell 4 3", "key 4");
        TowerScript rockey = All<TowerScript>()[0];
        // Iron above 50 shows that kills by the Rockey have paid.
        Until(() => Game.Iron > 50);
        Until(() => rockey.selfTower.level == 2);
        // A Rockey hit on one of the two Ghouls walking together hurts both.
        Until(() => Enemies("Ghoul").Any(e => e.selfEnemy.health < e.selfEnemy.maxHealth));
        Assert.All(Enemies("Ghoul"), e => Assert.True(e.selfEnemy.health <= e.selfEnemy.maxHealth - 30f));
    }

    [Fact]
    public void AChillerSlowsItsTarget()
    {
        Run("click Play", "click Level1", "cell 2 5", "key 2");
        // A Chiller hit halves the target's current speed.
        Until(() => All<EnemyScript>().Any(e => e.selfEnemy.currSpeed == e.selfEnemy.speed / 2));
    }

    [Fact]
    public void AFridgeSlowsAndAWatcherRevealsACyber()
    {
        Run("click Play", "click Level1", "cell 3 3", "key 6", "cell 1 3", "key 3");
        Until(() => All<EnemyScript>().Any(e => e.selfEnemy.currSpeed < e.selfEnemy.speed));
        Until(() => Enemies("Cyber").Length == 1, 25f);
        // The Cyber arrives untargetable and becomes targetable within five seconds of the tower's
        // effect.
        Assert.False(Enemies("Cyber")[0].selfEnemy.currTargeting);
        Until(() => Enemies("Cyber")[0].selfEnemy.currTargeting, 5f);
    }

    [Fact]
    public void AMinePaysIronOnlyAtTheStartOfAWave()
    {
        Run("click Play", "click Level1", "cell 1 1", "key 5", "wait 1.5");
        int iron = Game.Iron;
        Run("wait 1.4");
        // No iron is paid between 1.5 and 2.9 seconds.
        Assert.Equal(iron, Game.Iron);
        Run("wait 1.1");
        // Ten iron arrives once, between 2.9 and 4.0 seconds, and nothing more in the next five
        // seconds.
        Assert.Equal(iron + 10, Game.Iron);
        Run("wait 5");
        Assert.Equal(iron + 10, Game.Iron);
    }

    [Fact]
    public void TheTowerMenuUpgradesAndSells()
    {
        Run("click Play", "click Level1", "cell 4 3", "key 4", "cell 4 3");
        TowerScript rockey = All<TowerScript>()[0];
        Assert.Contains("TowerInfo: Level: 1(100)", Show());
        // Opening a tower's menu also shows its range object.
        Assert.True(rockey.rangeTower.activeSelf);
        Run("click Upgrade");
        Assert.Equal(1, rockey.selfTower.skillLevel);
        Until(() => rockey.selfTower.level == 2 && Game.Iron >= 100);
        int iron = Game.Iron;
        Run("click Upgrade");
        Assert.Equal(2, rockey.selfTower.skillLevel);
        // The second upgrade costs 100 iron.
        Assert.Equal(iron - 100, Game.Iron);
        Run("click Sell");
        Assert.Empty(All<TowerScript>());
        // Selling pays back 50 iron, so the balance ends 50 below the value before the upgrade.
        Assert.Equal(iron - 50, Game.Iron);
        Run("cell 1 3", "key 1", "cell 1 3", "click Upgrade");
        // The Gunner's menu has no Upgrade button; output still holds the message because no Show
        // has run since.
        Assert.Contains("no button Upgrade on screen", output.ToString());
    }

    [Fact]
    public void TheUnitShopSendsUnitsThatFightAndPay()
    {
        Run("click Play", "click Level1", "key Tab");
        Assert.Single(All<ShopUnitScript>());
        Run("key 6", "key 1", "key 1", "key 1", "key 1", "item 1 enter", "item 1 click");
        // One purchase of 25 iron and five of 10 iron: 100 - 25 - 50 = 25.
        Assert.Equal(100 - 25 - 5 * 10, Game.Iron);
        Assert.Equal(5, Game.experience[0]);
        // Experience 4 at the last spawn gives level 2, and 20 health per level gives 40.
        Assert.Equal(40f, All<UnitScript>().Last().selfUnit.maxHealth);
        Assert.Contains("Level: 2", Show());
        Until(() => All<EnemyScript>().Any(e => e.selfEnemy.health < e.selfEnemy.maxHealth));
        UnitScript cyber = All<UnitScript>().First(u => u.selfUnit.name == "Cyber");
        int iron = Game.Iron;
        // The loop ends once the Cyber unit is destroyed, which turns Unity's object check false,
        // or after 2000 frames; iron holds the balance from just before the frame in which it
        // died.
        for (int i = 0; cyber && i < 2000; i++)
        {
            iron = Game.Iron;
            Engine.Frame();
        }
        // Destroying the unit pays 12 iron in that frame.
        Assert.Equal(iron + 12, Game.Iron);
        Assert.Equal(0.5f, cyber.transform.position.x, 0.1f);
    }

    [Fact]
    public void EnemiesSplitExplodeAndCallInsects()
    {
        SaveProgress(1);
        Run("click Play", "click Level2", "wait 4.1");
        int iron = Game.Iron;
        // Killing a Dragonfly pays 50 iron and leaves a Potator and three Wasps behind.
        Enemies("Dragonfly")[0].TakeDamage(1000f);
        Engine.Frame();
        Assert.Equal(iron + 50, Game.Iron);
        Assert.Empty(Enemies("Dragonfly"));
        Assert.Single(Enemies("Potator"));
        Assert.Equal(3, Enemies("Wasp").Length);
        float power = (float)Math.Pow(1.15, Object.FindObjectOfType<EnemySpawnerScript>().waveNumber);
        // The spawned Wasps get the current wave's 1.15-to-the-power scaling, not their template's
        // raw damage.
        Assert.Equal(Template("Wasp").damage * power, Enemies("Wasp")[0].selfEnemy.damage, 0.001f);
        Enemies("QueenOfSwarm")[0].TakeDamage(1f);
        // One point of damage to the QueenOfSwarm brings more enemies, six in all.
        Assert.Equal(6, All<EnemyScript>().Length);
        Until(() => Enemies("Ghoul").Length == 1, 8f);
        Enemies("Ghoul")[0].TakeDamage(1000f);
        // A Ghoul's death leaves one effect object.
        Assert.Single(All<EffectScript>());
    }

    [Fact]
    public void EscapeGoesBackToTheMenuAndClearsTheGame()
    {
        Run("click Play", "click Level1", "cell 4 3", "key 4", "key Tab", "key 1", "wait 3.5");
        Assert.NotEmpty(All<EnemyScript>());
        Run("key Escape");
        Assert.True(Game.Menu.activeSelf);
        Assert.False(Game.canSpawn);
        Assert.Empty(All<CellScript>());
        Assert.Empty(All<TowerScript>());
        Assert.Empty(All<EnemyScript>());
        Assert.Empty(All<UnitScript>());
        Assert.Empty(All<ShopUnitScript>());
        Run("click Play", "click Level1");
        // A new start after Escape builds a full grid again, so nothing stale remains from the
        // last play.
        Assert.Equal(12 * 14, All<CellScript>().Length);
    }

    [Fact]
    public void ALevelLeftInItsLastWaveIsNotWonLater()
    {
        Run("click Play", "click Level1", "wait 28.5");
        Assert.NotEmpty(Enemies("Cyber"));
        // Escaping during the last wave and waiting 101 seconds must not count as a win or save
        // progress.
        Run("key Escape", "wait 101");
        Assert.DoesNotContain("Congratulations", Show());
        Run("click Play");
        Assert.Contains("Passed levels: 0", Show());
    }

    [Fact]
    public void QuitEndsTheProgram()
    {
        Run("click Quit");
        Assert.True(host.quit);
    }

    [Fact]
    public void SavedProgressSurvivesANewStart()
    {
        Run("click Play");
        Assert.Contains("Passed levels: 0", Show());
        SaveProgress(2);
        host = new Host();
        Run("click Play");
        Assert.Contains("Passed levels: 2", Show());
    }

    [Fact]
    public void MinusLiveEndsTheLevelAtExactlyTheLivesLeft()
    {
        Run("click Play", "click Level1");
        Game.MinusLive(9);
        // Ten lives minus nine leaves one, and the level goes on.
        Assert.Equal(1, Game.Live);
        Assert.True(Game.canSpawn);
        Game.MinusLive(1);
        Assert.False(Game.canSpawn);
        Assert.Contains("You lose level 1", Show());
    }

    [Fact]
    public void AUnitsLevelIsOnePlusTheRootOfAQuarterOfItsExperience()
    {
        Run("click Play", "click Level1");
        UnitSpawnerScript spawner = Object.FindObjectOfType<UnitSpawnerScript>();
        // The level is one plus the square root of a quarter of the experience, rounded down, at
        // 20 health per level: 3 gives 1 (20), 4 gives 2 (40), 15 gives 2 (40) since 1 + √3.75 ≈
        // 2.94, and 16 gives 3 (60).
        foreach ((int experience, float health) in new[] { (3, 20f), (4, 40f), (15, 40f), (16, 60f) })
        {
            Game.experience[0] = experience;
            spawner.SpawnUnit(0);
            Assert.Equal(health, All<UnitScript>().Last().selfUnit.maxHealth);
        }
    }

    [Fact]
    public void ArmorDividesDamage()
    {
        Run("click Play", "click Level1", "wait 3.1");
        EnemyScript bug = All<EnemyScript>()[0];
        bug.selfEnemy.armor = 2f;
        float health = bug.selfEnemy.health;
        bug.TakeDamage(10f);
        // With armor 2, 10 damage removes 10 / 2 = 5 health.
        Assert.Equal(health - 5f, bug.selfEnemy.health, 0.001f);
        bug.selfEnemy.armor = 0.5f;
        bug.TakeDamage(5f);
        // With armor 0.5, 5 damage removes 10 more, 15 in all.
        Assert.Equal(health - 15f, bug.selfEnemy.health, 0.001f);
    }

    [Fact]
    public void SkillUpgradeNeedsTheLevelAndCostsPriceTimesSkillTimesTwo()
    {
        Run("click Play", "click Level1", "cell 4 3", "key 4");
        TowerScript rockey = All<TowerScript>()[0];
        Game.Iron = 1000;
        // Setting level and iron directly skips waiting for kills; the first call costs 100.
        rockey.selfTower.level = 3;
        rockey.SkillUpgrade();
        Assert.Equal(900, Game.Iron);
        rockey.SkillUpgrade();
        Assert.Equal(2, rockey.selfTower.skillLevel);
        rockey.selfTower.level = 4;
        // Skill 3 comes only after the level is raised to 4, and the three upgrades cost 300 iron
        // in all.
        rockey.SkillUpgrade();
        Assert.Equal(3, rockey.selfTower.skillLevel);
        Assert.Equal(700, Game.Iron);
    }
}
