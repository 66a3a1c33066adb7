/*
 * Builds the unit shop and handles its keyboard shortcuts. On Start it fills the grid with one
 * ShopItemUnitScript per unit in the controller's list, numbered from 1. In Update, Tab closes the
 * shop. When Iron covers the price, digit keys 1 to 8 spawn the unit at index 0 to 7, deduct that
 * price and add one experience to that unit's slot in GameManagerScript. Unlike the tower shop, it
 * is not tied to a cell.
 */
using UnityEngine;

public class ShopUnitScript : MonoBehaviour
{
    public GameObject itemPrefab;
    public Transform itemGrid;
    
    GameControllerScript gcs;
    /// <summary>
    /// This is cached in Start and used for the experience array. The Iron balance is read through
    /// GameManagerScript.Instance instead.
    /// </summary>
    GameManagerScript GMS;

    void Start()
    {
        GMS = FindObjectOfType<GameManagerScript>();
        gcs = FindObjectOfType<GameControllerScript>();

        // The counter starts at 1 so each label's number matches its digit key, and
        // ShopItemUnitScript subtracts one to get the index.
        var numberOfUnit = 1;
        foreach (Enemy unit in gcs.AllUnits)
        {
            GameObject item = Instantiate(itemPrefab);
            item.transform.SetParent(itemGrid, false);
            item.GetComponent<ShopItemUnitScript>().SetStartData(unit, numberOfUnit);
            numberOfUnit++;
        }
    }

    void Update()
    {
        // Destroy in CloseShop only takes effect after this frame, so a digit pressed together
        // with Tab is still handled below.
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            CloseShop();
        }
        // The price check is part of the key condition, so a press the player cannot afford does
        // nothing, not even closing the tooltip. The experience added here raises the level that
        // ShopItemUnitScript shows. For example, if a unit started at 0, its fourth purchase takes
        // its experience to 4, which gives level 2.
        if (Input.GetKeyDown(KeyCode.Alpha1) && GameManagerScript.Instance.Iron >= gcs.AllUnits[0].price)
        {
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
            FindObjectOfType<UnitSpawnerScript>().SpawnUnit(0);
            GameManagerScript.Instance.Iron -= gcs.AllUnits[0].price;
            GMS.experience[0] += 1;
        }
        if (Input.GetKeyDown(KeyCode.Alpha2) && GameManagerScript.Instance.Iron >= gcs.AllUnits[1].price)
        {
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
            FindObjectOfType<UnitSpawnerScript>().SpawnUnit(1);
            GameManagerScript.Instance.Iron -= gcs.AllUnits[1].price;
            GMS.experience[1] += 1;
        }
        if (Input.GetKeyDown(KeyCode.Alpha3) && GameManagerScript.Instance.Iron >= gcs.AllUnits[2].price)
        {
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
            FindObjectOfType<UnitSpawnerScript>().SpawnUnit(2);
            GameManagerScript.Instance.Iron -= gcs.AllUnits[2].price;
            GMS.experience[2] += 1;
        }
        if (Input.GetKeyDown(KeyCode.Alpha4) && GameManagerScript.Instance.Iron >= gcs.AllUnits[3].price)
        {
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
            FindObjectOfType<UnitSpawnerScript>().SpawnUnit(3);
            GameManagerScript.Instance.Iron -= gcs.AllUnits[3].price;
            GMS.experience[3] += 1;
        }
        if (Input.GetKeyDown(KeyCode.Alpha5) && GameManagerScript.Instance.Iron >= gcs.AllUnits[4].price)
        {
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
            FindObjectOfType<UnitSpawnerScript>().SpawnUnit(4);
            GameManagerScript.Instance.Iron -= gcs.AllUnits[4].price;
            GMS.experience[4] += 1;
        }
        if (Input.GetKeyDown(KeyCode.Alpha6) && GameManagerScript.Instance.Iron >= gcs.AllUnits[5].price)
        {
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
            FindObjectOfType<UnitSpawnerScript>().SpawnUnit(5);
            GameManagerScript.Instance.Iron -= gcs.AllUnits[5].price;
            GMS.experience[5] += 1;
        }
        if (Input.GetKeyDown(KeyCode.Alpha7) && GameManagerScript.Instance.Iron >= gcs.AllUnits[6].price)
        {
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
            FindObjectOfType<UnitSpawnerScript>().SpawnUnit(6);
            GameManagerScript.Instance.Iron -= gcs.AllUnits[6].price;
            GMS.experience[6] += 1;
        }
        if (Input.GetKeyDown(KeyCode.Alpha8) && GameManagerScript.Instance.Iron >= gcs.AllUnits[7].price)
        {
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
            FindObjectOfType<UnitSpawnerScript>().SpawnUnit(7);
            GameManagerScript.Instance.Iron -= gcs.AllUnits[7].price;
            GMS.experience[7] += 1;
        }
    }
    /// <summary>
    /// Any open tooltip is closed before the shop object is destroyed.
    /// </summary>
    public void CloseShop()
    {
        if (FindObjectOfType<InfoScript>())
            FindObjectOfType<InfoScript>().Close();
        Destroy(gameObject);
    }
}
