/*
 * Builds the tower shop for one cell and handles its keyboard shortcuts. On Start it fills the
 * grid with one ShopItemScript per tower in the controller's list, numbered from 1, and gives each
 * item the same target cell. In Update the digit keys 1 to 8 buy the tower at index 0 to 7
 * directly, and Tab closes the shop. CloseShop restores the cell's colour, closes any open tooltip
 * and destroys the shop object.
 */
using UnityEngine;

public class ShopScript : MonoBehaviour
{
    public GameObject itemPrefab;
    public Transform itemGrid;
    
    GameControllerScript gcs;
    /// <summary>
    /// This is the cell that every item and shortcut builds on. It is passed to the items in Start,
    /// so it must be assigned before then.
    /// </summary>
    public CellScript selfCell;
   
    void Start()
    {
        gcs = FindObjectOfType<GameControllerScript>();

        // The counter starts at 1 so each item's label matches its digit key, e.g. the third tower
        // is shown as [3] and bought with 3.
        var numberOfTower = 1;
        foreach (Tower tower in gcs.AllTowers)
        {
            GameObject item = Instantiate(itemPrefab);
            item.transform.SetParent(itemGrid, false);
            item.GetComponent<ShopItemScript>().SetStartData(tower, selfCell, numberOfTower);
            numberOfTower++;
        }
    }

    void Update()
    {
        // Each key reads AllTowers at the index of its digit minus one, so the eight keys expect
        // at least eight towers in the list.
        if(Input.GetKeyDown(KeyCode.Alpha1))
        {
            Tower tower = gcs.AllTowers[0];
            if (GameManagerScript.Instance.Iron >= tower.price)
            {
                // Building does not close the shop, so the same cell stays the target for later
                // key presses.
                selfCell.BuildTower(tower);
                GameManagerScript.Instance.Iron -= tower.price;
            }
            // The tooltip is closed whether or not the purchase succeeded, so a digit press
            // dismisses it either way.
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
        }
        if(Input.GetKeyDown(KeyCode.Alpha2))
        {
            Tower tower = gcs.AllTowers[1];
            if (GameManagerScript.Instance.Iron >= tower.price)
            {
                selfCell.BuildTower(tower);
                GameManagerScript.Instance.Iron -= tower.price;
            }
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
        }
        if (Input.GetKeyDown(KeyCode.Alpha3))
        {
            Tower tower = gcs.AllTowers[2];
            if (GameManagerScript.Instance.Iron >= tower.price)
            {
                selfCell.BuildTower(tower);
                GameManagerScript.Instance.Iron -= tower.price;
            }
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
        }
        if (Input.GetKeyDown(KeyCode.Alpha4))
        {
            Tower tower = gcs.AllTowers[3];
            if (GameManagerScript.Instance.Iron >= tower.price)
            {
                selfCell.BuildTower(tower);
                GameManagerScript.Instance.Iron -= tower.price;
            }
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
        }
        if (Input.GetKeyDown(KeyCode.Alpha5))
        {
            Tower tower = gcs.AllTowers[4];
            if (GameManagerScript.Instance.Iron >= tower.price)
            {
                selfCell.BuildTower(tower);
                GameManagerScript.Instance.Iron -= tower.price;
            }
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
        }
        if (Input.GetKeyDown(KeyCode.Alpha6))
        {
            Tower tower = gcs.AllTowers[5];
            if (GameManagerScript.Instance.Iron >= tower.price)
            {
                selfCell.BuildTower(tower);
                GameManagerScript.Instance.Iron -= tower.price;
            }
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
        }
        if (Input.GetKeyDown(KeyCode.Alpha7))
        {
            Tower tower = gcs.AllTowers[6];
            if (GameManagerScript.Instance.Iron >= tower.price)
            {
                selfCell.BuildTower(tower);
                GameManagerScript.Instance.Iron -= tower.price;
            }
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
        }
        if (Input.GetKeyDown(KeyCode.Alpha8))
        {
            Tower tower = gcs.AllTowers[7];
            if (GameManagerScript.Instance.Iron >= tower.price)
            {
                selfCell.BuildTower(tower);
                GameManagerScript.Instance.Iron -= tower.price;
            }
            if (FindObjectOfType<InfoScript>())
                FindObjectOfType<InfoScript>().Close();
        }
        if (Input.GetKeyDown(KeyCode.Tab))
        {
            CloseShop();
        }
    }
    /// <summary>
    /// Tab calls this, and other code can call it too because it is public. The cell's sprite goes
    /// back to baseColor, and Destroy removes the shop at the end of the frame.
    /// </summary>
    public void CloseShop()
    {
        selfCell.GetComponent<SpriteRenderer>().color = selfCell.baseColor;
        if (FindObjectOfType<InfoScript>())
            FindObjectOfType<InfoScript>().Close();
        Destroy(gameObject);
    }
}
