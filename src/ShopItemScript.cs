/*
 * One entry in the tower shop grid: it shows a tower's sprite, numbered name and price, shows a
 * stats tooltip while hovered, and builds the tower on its cell when clicked. SetStartData must
 * run before any pointer event, since every handler reads the stored tower or cell. The tooltip
 * object is created on enter and destroyed on exit or after a purchase, and the background
 * switches between the two colours at the same moments.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShopItemScript : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    GameObject towerInfo;
    public GameObject infoPrefab;

    Tower selfTower;
    CellScript selfCell;
    GameControllerScript gcs;

    public Image towerLogo;
    public Text towerName;
    public Text towerPrice;


    public Color currColor;
    public Color baseColor;

    public void SetStartData(Tower tower, CellScript cell, int numberOfTower)
    {
        selfTower = tower;

        towerLogo.sprite = tower.Spr;
        // The bracketed number matches the digit key ShopScript binds to the same tower, e.g.
        // "[1]" for the first.
        towerName.text = "[" + numberOfTower + "]" + tower.name;
        towerPrice.text = tower.price.ToString();

        selfCell = cell;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Nothing happens when Iron is below the price. On success the tower is built, the price
        // is deducted and the tooltip is removed.
        if (GameManagerScript.Instance.Iron >= selfTower.price)
        {
            selfCell.BuildTower(selfTower);
            GameManagerScript.Instance.Iron -= selfTower.price;
            Destroy(towerInfo);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        towerInfo = Instantiate(infoPrefab);
        towerInfo.GetComponent<InfoScript>().TowerInformation.text = GetTowerInformation(selfTower);
        towerInfo.transform.SetParent(GameObject.Find("Canvas").transform, false);
        gameObject.GetComponent<Image>().color = currColor;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        Destroy(towerInfo);
        gameObject.GetComponent<Image>().color = baseColor;
    }

    public string GetTowerInformation(Tower selfTower)
    {
        // Towers with an active skill also list an upgrade cost of twice the price and the skill
        // cooldown. In both forms Rate is the reciprocal of cooldown, e.g. cooldown 0.5 shows
        // 2.00, and a stat of zero or less shows a dash.
        if (selfTower.hasActiveSkill)
            return  "Name: " + selfTower.name +
                    "\nDamage: " + (selfTower.damage > 0 ? selfTower.damage.ToString("0.0") : "-") +
                    "\nRate: " + (selfTower.cooldown > 0 ? (1 / selfTower.cooldown).ToString("0.00") : "-") +
                    "\nRange: " + (selfTower.range > 0 ? selfTower.range.ToString("0.0") : "-") +
                    "\nUpgrade Cost: " + selfTower.price * 2 +
                    "\nSkill CD: " + selfTower.currSkillCooldown.ToString("0.00") +
                    "\nExtra information: " + selfTower.extraTowerInformation;

        return  "Name: " + selfTower.name +
                "\nDamage: " + (selfTower.damage > 0 ? selfTower.damage.ToString("0.0") : "-") +
                "\nRate: " + (selfTower.cooldown > 0 ? (1 / selfTower.cooldown).ToString("0.00") : "-") +
                "\nRange: " + (selfTower.range > 0 ? selfTower.range.ToString("0.0") : "-") +
                "\nExtra information: " + selfTower.extraTowerInformation;
    }
}
