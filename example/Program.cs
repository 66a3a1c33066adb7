// The host's part, which Unity and its scene would do: builds the scene and its prefabs in code,
// runs frames, and delivers the clicks and keys typed on standard input, one command a line.
using System;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Object = UnityEngine.Object;

/// <summary>
/// Runs the scene for one session; quit turns true when Application.quitting fires, which ends the
/// command loop in Main.
/// </summary>
public class Host
{
    public bool quit;

    public static void Main()
    {
        Host host = new Host();
        string line;
        // Reading stops at the end of standard input, or as soon as a command leads to
        // Application.Quit, which sets quit through the handler added in the constructor.
        while (!host.quit && (line = Console.ReadLine()) != null)
            host.Do(line);
    }

    public Host()
    {
        // Engine.Reset also clears the handlers of Application.quitting, so it has to come before
        // the subscription below, or that handler would be dropped.
        Engine.Reset();
        Application.quitting += () => quit = true;
        BuildScene();
        // This first frame calls Start and then Update on each behaviour in an active object,
        // before any command is read.
        Engine.Frame();
    }

    /// <summary>
    /// An object made with active false, and every child under it, counts as inactive:
    /// FindObjectsOfType, GameObject.Find and the frame loop skip it, and components added to it
    /// get no Awake at that point.
    /// </summary>
    static GameObject Make(string name, Transform parent, bool active = true)
    {
        GameObject g = new GameObject(name);
        g.transform.SetParent(parent);
        g.SetActive(active);
        return g;
    }

    static T Add<T>(string name, Transform parent) where T : Component, new() => Make(name, parent).AddComponent<T>();

    /// <summary>
    /// Returns the button's object, whose name is what a click command must match; target, method
    /// and argument are handed to the Button component unchanged.
    /// </summary>
    static GameObject Button(string name, Transform parent, MonoBehaviour target, string method, object argument = null)
    {
        Button button = Add<Button>(name, parent);
        button.target = target;
        button.method = method;
        button.argument = argument;
        return button.gameObject;
    }

    static void BuildScene()
    {
        // White is the normal tint and yellow the highlight, given below as baseColor and
        // currColor to the cells and shop items.
        Color white = new Color(1f, 1f, 1f, 1f), yellow = new Color(1f, 1f, 0f, 1f);
        Make("GameController", null).AddComponent<GameControllerScript>();
        GameObject manager = Make("GameManager", null);
        GameManagerScript game = manager.AddComponent<GameManagerScript>();
        manager.AddComponent<SaveLoadManager>();
        EnemySpawnerScript enemySpawner = Make("EnemySpawner", null).AddComponent<EnemySpawnerScript>();
        UnitSpawnerScript unitSpawner = Make("UnitSpawner", null).AddComponent<UnitSpawnerScript>();
        LevelManagerScript level = Make("LevelManager", null).AddComponent<LevelManagerScript>();

        Transform canvas = Make("Canvas", null).transform;
        game.Menu = Make("Menu", canvas);
        Button("Play", game.Menu.transform, game, "PlayButton");
        Button("Quit", game.Menu.transform, game, "QuitButton");
        // The level panel starts hidden, so its buttons cannot be clicked until something
        // activates the panel.
        game.chooseLevelPanel = Make("ChooseLevel", canvas, false);
        Transform choose = game.chooseLevelPanel.transform;
        Button("Level1", choose, game, "StartGame", 1);
        Button("Level2", choose, game, "StartGame", 2);
        Button("Sandbox", choose, game, "StartSandBoxGame");
        Button("Easy", choose, game, "ChooseDifficult", 0);
        Button("Mid", choose, game, "ChooseDifficult", 1);
        Button("Hard", choose, game, "ChooseDifficult", 2);
        Button("ClearSave", choose, game, "ClearSaveButton");
        game.currDifficultText = Add<Text>("Difficulty", choose);
        game.IronTxt = Add<Text>("Iron", canvas);
        game.LiveTxt = Add<Text>("Lives", canvas);
        game.countWave = Add<Text>("Wave", canvas);
        game.timeToNextWave = Add<Text>("Countdown", canvas);
        enemySpawner.nextWaveButton = Button("NextWave", canvas, enemySpawner, "StartNewWaveButton");
        // The NextWave button gets its script while it is still active, so that script's Awake
        // runs here, and only then is the button hidden.
        enemySpawner.nextWaveButton.AddComponent<NextWaveButtonScript>().button = enemySpawner.nextWaveButton;
        enemySpawner.nextWaveButton.SetActive(false);
        enemySpawner.autostartNewWaveButton = Button("Autostart", canvas, enemySpawner, "AutostartNewWaveButton");
        enemySpawner.autostartNewWaveButton.AddComponent<Image>();
        Button("Units", canvas, game, "ShopUnitCreate");

        // Prefabs are kept under an inactive holder, so nothing finds or updates them.
        Transform prefabs = Make("Prefabs", null, false).transform;
        GameObject effect = Make("Effect", prefabs);
        effect.AddComponent<EffectScript>();
        effect.AddComponent<SpriteRenderer>();

        InfoScript info = Add<InfoScript>("Info", prefabs);
        info.TowerInformation = Add<Text>("Text", info.transform);
        Button("OK", info.transform, info, "Close");
        game.infoPrefab = info.gameObject;

        GameObject enemy = Make("Enemy", prefabs);
        // Instantiate copies the tag, so each enemy clone can be found by the "Enemy" tag.
        enemy.tag = "Enemy";
        enemy.AddComponent<SpriteRenderer>();
        enemy.AddComponent<Animator>();
        EnemyScript enemyScript = enemy.AddComponent<EnemyScript>();
        // In each clone, enemyPrefab refers to the clone itself, since the clone's own root is
        // inside the copied hierarchy, while the spawner's field keeps this prefab.
        enemyScript.enemyPrefab = enemySpawner.enemyPrefab = enemy;
        enemyScript.HealthBar = Add<Image>("HealthBar", enemy.transform);
        enemyScript.deathEffectPrefab = effect;

        GameObject unit = Make("Unit", prefabs);
        unit.tag = "Unit";
        unit.AddComponent<SpriteRenderer>();
        unit.AddComponent<Animator>();
        UnitScript unitScript = unit.AddComponent<UnitScript>();
        // The same holds for units: a clone's unitPrefab is that clone, and the spawner's is the
        // prefab.
        unitScript.unitPrefab = unitSpawner.unitPrefab = unit;
        unitScript.HealthBar = Add<Image>("HealthBar", unit.transform);
        unitScript.deathEffectPrefab = effect;

        TowerProjectileScript projectile = Add<TowerProjectileScript>("Projectile", prefabs);
        projectile.gameObject.AddComponent<SpriteRenderer>();
        projectile.hitEffectPrefab = effect;

        GameObject tower = Make("Tower", prefabs);
        tower.tag = "Tower";
        tower.AddComponent<SpriteRenderer>();
        tower.AddComponent<AudioSource>();
        TowerScript towerScript = tower.AddComponent<TowerScript>();
        towerScript.projectile = projectile.gameObject;
        // The range child starts inactive, so TowerRangeScript gets no Awake, Start or Update
        // until it is shown.
        towerScript.rangeTower = Make("Range", tower.transform, false);
        towerScript.rangeTower.AddComponent<TowerRangeScript>();
        towerScript.rangeTower.AddComponent<SpriteRenderer>();

        ShopItemScript towerItem = Add<ShopItemScript>("TowerItem", prefabs);
        towerItem.gameObject.AddComponent<Image>();
        towerItem.towerLogo = Add<Image>("Logo", towerItem.transform);
        towerItem.towerName = Add<Text>("Name", towerItem.transform);
        towerItem.towerPrice = Add<Text>("Price", towerItem.transform);
        towerItem.infoPrefab = info.gameObject;
        towerItem.currColor = yellow;
        towerItem.baseColor = white;
        ShopScript towerShop = Add<ShopScript>("TowerShop", prefabs);
        towerShop.itemPrefab = towerItem.gameObject;
        // Shop items are added as children of itemGrid, and the item command counts them in that
        // order.
        towerShop.itemGrid = Make("Grid", towerShop.transform).transform;

        ShopItemUnitScript unitItem = Add<ShopItemUnitScript>("UnitItem", prefabs);
        unitItem.gameObject.AddComponent<Image>();
        unitItem.unitLogo = Add<Image>("Logo", unitItem.transform);
        unitItem.unitName = Add<Text>("Name", unitItem.transform);
        unitItem.unitPrice = Add<Text>("Price", unitItem.transform);
        unitItem.infoPrefab = info.gameObject;
        unitItem.currColor = yellow;
        unitItem.baseColor = white;
        ShopUnitScript unitShop = Add<ShopUnitScript>("UnitShop", prefabs);
        unitShop.itemPrefab = unitItem.gameObject;
        unitShop.itemGrid = Make("Grid", unitShop.transform).transform;
        game.shopUnitPrefab = unitShop.gameObject;

        UpgradeTowerScript towerMenu = Add<UpgradeTowerScript>("TowerMenu", prefabs);
        towerMenu.TowerInformation = Add<Text>("TowerInfo", towerMenu.transform);
        Button("Sell", towerMenu.transform, towerMenu, "Sell");
        Button("Close", towerMenu.transform, towerMenu, "Close");
        UpgradeButtonScript skill = towerMenu.gameObject.AddComponent<UpgradeButtonScript>();
        // upgradePrefab is the menu's own root, so in a menu clone it refers to that clone.
        skill.upgradePrefab = towerMenu.gameObject;
        skill.upgradeButton = Button("Upgrade", towerMenu.transform, towerMenu, "Upgrade");

        CellScript cell = Add<CellScript>("Cell", prefabs);
        // A cell has a blank sprite, so its bounds are one unit square, and BuildTower puts a
        // tower half a unit right of and below the cell's position: the cell at (3, -2) gets its
        // tower at (3.5, -2.5).
        cell.gameObject.AddComponent<SpriteRenderer>().sprite = new Sprite();
        cell.baseColor = white;
        cell.currColor = yellow;
        cell.shopPrefab = towerShop.gameObject;
        cell.upgradePrefab = towerMenu.gameObject;
        cell.towerPrefab = tower;
        level.cellPrefab = cell.gameObject;
    }

    /// <summary>
    /// Runs one command; each one that gives input is followed by one frame.
    /// </summary>
    public void Do(string line)
    {
        // Runs of spaces count as one, and a blank line does nothing, without running a frame.
        string[] word = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (word.Length == 0)
            return;
        // The key joins the verb and the word count, so "click Play" becomes "click 2", and a
        // command with the wrong number of words is unknown.
        string command = word[0] + " " + word.Length;
        if (command == "show 1")
        {
            Show();
            return;
        }
        // Frames run for the given seconds at 0.02 s each, rounded: "wait 1.5" runs 75 frames and
        // "wait 0.01" none. Text that is not a number falls through to the switch and is reported
        // as unknown.
        if (command == "wait 2" && float.TryParse(word[1], NumberStyles.Float, CultureInfo.InvariantCulture, out float seconds))
        {
            for (int i = 0; i < Math.Round(seconds / Time.deltaTime); i++)
                Engine.Frame();
            return;
        }
        // Each handler looks up its target now and returns the action to run; null means the
        // command is unknown, as with a key not in KeyCode or an item action other than enter,
        // click or exit.
        Action input = command switch
        {
            "click 2" => Clicked(word[1]),
            "key 2" => Pressed(word[1]),
            "cell 3" => OnCell(word[1], word[2]),
            "item 3" => Pointed(word[1], word[2]),
            _ => null
        };
        if (input == null)
        {
            Console.WriteLine("unknown command: " + line);
            return;
        }
        // An exception from the input is logged, and the frame below still runs.
        try
        {
            input();
        }
        catch (Exception e)
        {
            Debug.LogException(e);
        }
        Engine.Frame();
    }

    Action Clicked(string name)
    {
        // Only buttons in active objects are found, and when names repeat, the first one with that
        // exact name wins.
        Button button = Object.FindObjectsOfType<Button>().FirstOrDefault(b => b.gameObject.name == name);
        if (button == null)
            Console.WriteLine("no button " + name + " on screen");
        // A missing button still yields an action, one that does nothing, so a frame runs and the
        // command is not reported as unknown.
        return () => button?.OnPointerClick(new PointerEventData());
    }

    static Action Pressed(string name)
    {
        // A name starting with a digit becomes Alpha plus that name, so "3" is Alpha3; the case
        // must match exactly, and IsDefined rejects numeric text such as "-1" that TryParse would
        // accept.
        if (Enum.TryParse(char.IsDigit(name[0]) ? "Alpha" + name : name, out KeyCode key) && Enum.IsDefined(key))
            return () => Engine.Press(key);
        return null;
    }

    static Action OnCell(string column, string row)
    {
        // A number that does not parse is taken as 0.
        int.TryParse(column, out int x);
        int.TryParse(row, out int y);
        // Rows count downward, so the cell of column 4, row 2 sits at (4, -2); the exact float
        // comparison works because cells sit on whole numbers.
        CellScript cell = Object.FindObjectsOfType<CellScript>().FirstOrDefault(c => c.transform.position.x == x && c.transform.position.y == -y);
        if (cell == null)
            Console.WriteLine("no cell " + column + " " + row);
        return () => cell?.gameObject.SendMessage("OnMouseDown");
    }

    static Action Pointed(string number, string action)
    {
        // An open tower shop is used before an open unit shop.
        Transform grid = Object.FindObjectOfType<ShopScript>()?.itemGrid ?? Object.FindObjectOfType<ShopUnitScript>()?.itemGrid;
        // Items are numbered from 1; a bad number or no open shop gives an action that does
        // nothing, so a frame still runs.
        if (!int.TryParse(number, out int n) || grid == null || n < 1 || n > grid.childCount)
        {
            Console.WriteLine("no item " + number + " in an open shop");
            return () => { };
        }
        GameObject item = grid.GetChild(n - 1).gameObject;
        return action switch
        {
            "enter" => () => item.GetComponent<IPointerEnterHandler>().OnPointerEnter(new PointerEventData()),
            "click" => () => item.GetComponent<IPointerClickHandler>().OnPointerClick(new PointerEventData()),
            "exit" => () => item.GetComponent<IPointerExitHandler>().OnPointerExit(new PointerEventData()),
            _ => null
        };
    }

    static void Show()
    {
        // Every Text in an active object is listed, with its line breaks shown as " / ".
        foreach (Text text in Object.FindObjectsOfType<Text>())
            Console.WriteLine(text.gameObject.name + ": " + text.text?.Replace("\n", " / "));
        foreach (TowerScript tower in Object.FindObjectsOfType<TowerScript>())
            Console.WriteLine("tower " + tower.selfTower.name + " at " + Where(tower) + " level " + tower.selfTower.level);
        // Health is printed with at most one decimal, so 7.5 prints as 7.5 and 12 as 12.
        foreach (EnemyScript enemy in Object.FindObjectsOfType<EnemyScript>())
            Console.WriteLine("enemy " + enemy.selfEnemy.name + " at " + Where(enemy) + " health " + enemy.selfEnemy.health.ToString("0.#", CultureInfo.InvariantCulture));
        foreach (UnitScript unit in Object.FindObjectsOfType<UnitScript>())
            Console.WriteLine("unit " + unit.selfUnit.name + " at " + Where(unit) + " health " + unit.selfUnit.health.ToString("0.#", CultureInfo.InvariantCulture));
    }

    /// <summary>
    /// Positions are printed with one decimal in invariant culture, e.g. (3.5, -2.5).
    /// </summary>
    static string Where(Component c) => string.Format(CultureInfo.InvariantCulture, "({0:0.0}, {1:0.0})", c.transform.position.x, c.transform.position.y);
}
