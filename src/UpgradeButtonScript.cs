/*
 * Hides the upgrade button at start when the tower behind the upgrade menu has no active skill.
 */
using UnityEngine;

public class UpgradeButtonScript : MonoBehaviour
{
    public GameObject upgradePrefab; // префаб меню
    public GameObject upgradeButton; // Кнопка меню

    private void Start()
    {
        if (upgradePrefab.GetComponent<UpgradeTowerScript>().selfTower.GetComponent<TowerScript>().selfTower.hasActiveSkill == false)
        {
            upgradeButton.SetActive(false);
        }
    }
}
