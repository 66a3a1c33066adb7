using UnityEngine;

/// <summary>
/// One map cell. A click on a ground cell opens the tower shop when it is empty and the tower menu
/// when it holds a tower.
/// </summary>
public class CellScript : MonoBehaviour
{
    public Color baseColor;
    public Color currColor;
    public bool isGround;

    public GameObject shopPrefab;
    public GameObject upgradePrefab;
    public GameObject towerPrefab;

    GameObject selfTower;

    void OnMouseDown()
    {
        // The same rule as the unit shop: a running game and no shop or menu open.
        if (isGround && GameManagerScript.Instance.canSpawn && FindObjectsOfType<ShopScript>().Length == 0 && FindObjectsOfType<UpgradeTowerScript>().Length == 0 && FindObjectsOfType<ShopUnitScript>().Length == 0)
        {
            GetComponent<SpriteRenderer>().color = currColor;
            if (selfTower == null)
            {
                GameObject shop = Instantiate(shopPrefab);
                shop.transform.SetParent(GameObject.Find("Canvas").transform, false);
                shop.GetComponent<ShopScript>().selfCell = this;
            }
            else
            {
                GameObject menu = Instantiate(upgradePrefab);
                menu.transform.SetParent(GameObject.Find("Canvas").transform, false);
                menu.GetComponent<UpgradeTowerScript>().selfCell = this;
                menu.GetComponent<UpgradeTowerScript>().selfTower = selfTower;
            }
        }
    }

    /// <summary>
    /// Builds at the cell's centre; the callers check and charge the price.
    /// </summary>
    public void BuildTower(Tower tower)
    {
        selfTower = Instantiate(towerPrefab);
        selfTower.transform.position = new Vector3(transform.position.x + GetComponent<SpriteRenderer>().bounds.size.x / 2, transform.position.y - GetComponent<SpriteRenderer>().bounds.size.y / 2);
        selfTower.GetComponent<TowerScript>().selfType = (TowerType)tower.type;
        FindObjectOfType<ShopScript>().CloseShop();
    }

    public void DestroyTower()
    {
        GameManagerScript.Instance.Iron += selfTower.GetComponent<TowerScript>().selfTower.price;
        Destroy(selfTower);
        selfTower = null;
    }
}
