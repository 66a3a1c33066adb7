/*
 * One entry in the unit shop grid: it shows a unit's sprite, numbered name, and price with bounty,
 * shows a stats tooltip while hovered, and spawns the unit when clicked. numberOfUnit is
 * one-based, so it is reduced by one to index both the spawner and the per-unit experience array
 * in GameManagerScript. Each purchase raises that experience, which raises the level and the
 * scaled stats the tooltip shows.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShopItemUnitScript : MonoBehaviour, IPointerClickHandler, IPointerEnterHandler, IPointerExitHandler
{
    GameObject unitInfo;
    public GameObject infoPrefab;

    Enemy selfUnit;
    int numberOfUnit;
    GameControllerScript gcs;

    public Image unitLogo;
    public Text unitName;
    public Text unitPrice;


    public Color currColor;
    public Color baseColor;

    public void SetStartData(Enemy unit, int numberOfUnit)
    {
        selfUnit = unit;
        this.numberOfUnit = numberOfUnit;

        unitLogo.sprite = unit.Spr;
        unitName.text = "[" + numberOfUnit + "]" + unit.name;
        unitPrice.text = unit.price.ToString() + "(" + unit.bounty.ToString() + ")";
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (GameManagerScript.Instance.Iron >= selfUnit.price)
        {
            // This relies on the tooltip from OnPointerEnter still existing, so its text can be
            // refreshed with the new level after the purchase.
            FindObjectOfType<UnitSpawnerScript>().SpawnUnit(numberOfUnit - 1);
            GameManagerScript.Instance.Iron -= selfUnit.price;
            FindObjectOfType<GameManagerScript>().experience[numberOfUnit - 1] += 1;

            unitInfo.GetComponent<InfoScript>().TowerInformation.text = GetUnitInformation(selfUnit);
        }
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        unitInfo = Instantiate(infoPrefab);
        unitInfo.GetComponent<InfoScript>().TowerInformation.text = GetUnitInformation(selfUnit);
        unitInfo.transform.SetParent(GameObject.Find("Canvas").transform, false);
        gameObject.GetComponent<Image>().color = currColor;
    }
    public void OnPointerExit(PointerEventData eventData)
    {
        Destroy(unitInfo);
        gameObject.GetComponent<Image>().color = baseColor;
    }

    public string GetUnitInformation(Enemy selfUnit)
    {
        // Level is 1 plus the truncated square root of experience divided by 4, and health and
        // damage are multiplied by it. For example, experience 16 gives level 3, so a unit with 10
        // health shows 30.0.
        return  "Name: " + selfUnit.name + 
                "\nHealth: " + (selfUnit.maxHealth > 0 ? (selfUnit.maxHealth * (1 + (int)Math.Pow(FindObjectOfType<GameManagerScript>().experience[numberOfUnit - 1] / 4, 0.5))).ToString("0.0") : "-") +
                "\nDamage: " + (selfUnit.damage > 0 ? (selfUnit.damage * (1 + (int)Math.Pow(FindObjectOfType<GameManagerScript>().experience[numberOfUnit - 1] / 4, 0.5))).ToString("0.0") : "-") +
                "\nRate: " + (selfUnit.damageRate > 0 ? (1 / selfUnit.damageRate).ToString("0.00") : "-") +
                "\nRange: " + (selfUnit.damageRange > 0 ? selfUnit.damageRange.ToString("0.0") : "-") +
                "\nLevel: " + (1 + (int)Math.Pow(FindObjectOfType<GameManagerScript>().experience[numberOfUnit - 1] / 4, 0.5)) +
                "\nExtra Information: " + selfUnit.extraUnitInformation;
    }
}
