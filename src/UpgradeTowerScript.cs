/*
 * Runs the upgrade menu opened for one tower on one cell. It shows the tower's information and
 * refreshes it every frame. It also shows the tower's range marker unless the tower is an aura
 * tower. Closing the menu restores the cell color and hides the marker, and selling also removes
 * the tower.
 */
using UnityEngine;
using UnityEngine.UI;
using Random = UnityEngine.Random;

public class UpgradeTowerScript : MonoBehaviour
{
    public CellScript selfCell; // Выбранная клетка
    public GameObject selfTower; // Выбранная башня

    public Text TowerInformation; // Информация о башне, в меню улучшения

    public void Start()
    {
        TowerInformation.text = selfTower.GetComponent<TowerScript>().GetTowerInformation();
        if (!selfTower.GetComponent<TowerScript>().selfTower.auraTower)
        {
            selfTower.GetComponent<TowerScript>().rangeTower.SetActive(true);
        }
    }

    public void Update()
    {
        TowerInformation.text = selfTower.GetComponent<TowerScript>().GetTowerInformation();
        // Tab closes whichever upgrade menu FindObjectOfType returns, which is not necessarily
        // this one.
        if (Input.GetKeyDown(KeyCode.Tab) && FindObjectOfType<UpgradeTowerScript>())
        {
            FindObjectOfType<UpgradeTowerScript>().Close();
        }
    }

    public void Close()
    {
        // Resetting the cell to baseColor removes the selection highlight.
        selfCell.GetComponent<SpriteRenderer>().color = selfCell.baseColor;
        if (!selfTower.GetComponent<TowerScript>().selfTower.auraTower)
        {
            selfTower.GetComponent<TowerScript>().rangeTower.SetActive(false);
        }
        Destroy(gameObject);
    }

    public void Sell()
    {
        // The tower is removed through the cell first, and only then does Close destroy the menu.
        selfCell.DestroyTower();
        Close();
    }

    public void Upgrade()
    {
        // The Iron check guards the upgrade. Any spending of Iron happens inside SkillUpgrade.
        if (FindObjectOfType<GameManagerScript>().Iron >= selfTower.GetComponent<TowerScript>().GetUpgradeCost())
        {
            selfTower.GetComponent<TowerScript>().SkillUpgrade();
            TowerInformation.text = selfTower.GetComponent<TowerScript>().GetTowerInformation();
        }
    }
}
