using UnityEngine;

/// <summary>
/// Spawns the units the player sends at the enemies' goal and scales them by the player's
/// experience with that unit type.
/// </summary>
public class UnitSpawnerScript : MonoBehaviour
{
    public GameObject unitPrefab;

    private GameControllerScript gcs;
    private LevelManagerScript LMS;
    void Start()
    {
        gcs = FindObjectOfType<GameControllerScript>();
        LMS = FindObjectOfType<LevelManagerScript>();

    }

    public void SpawnUnit(int numberOfUnit)
    {
        GameObject unit = Instantiate(unitPrefab); // Создать объект Unit
        unit.transform.SetParent(gameObject.transform, false);  // Делает созданный объект Unit дочерним для объекта с текущим скриптом
        // Enemy is a struct, so this copies the AllUnits entry; the scaling below changes only this
        // unit.
        unit.GetComponent<UnitScript>().selfUnit = gcs.AllUnits[numberOfUnit];  // Берет из массива Юнитов нужного и назначает как selfUnit
        unit.GetComponent<UnitScript>().GetWaypoints();
        unit.GetComponent<Animator>().SetLayerWeight(unit.GetComponent<UnitScript>().selfUnit.type, 1f);
        // Назначение позиции юнита у первой точки маршрута

        Transform wayPointTransform = unit.GetComponent<UnitScript>().wayPoints[0].transform;
        // Uses the full sprite width here, while Move aims at half width, so a new unit first
        // steps slightly sideways.
        unit.transform.position = new Vector3(wayPointTransform.position.x + wayPointTransform.GetComponent<SpriteRenderer>().bounds.size.x, wayPointTransform.position.y - wayPointTransform.GetComponent<SpriteRenderer>().bounds.size.y / 2f);
        // The multiplier is 1 plus the whole part of the square root of experience/4, computed
        // with integer division. For example, experience 16 gives 16/4 = 4, sqrt 2, so the
        // multiplier is 3; experience 0 to 7 gives a multiplier of 1.
        unit.GetComponent<UnitScript>().selfUnit.health = unit.GetComponent<UnitScript>().selfUnit.maxHealth *= (1 + (int)System.Math.Pow((FindObjectOfType<GameManagerScript>().experience[numberOfUnit])/4, 0.5));
        unit.GetComponent<UnitScript>().selfUnit.damage *= (1 + (int)System.Math.Pow((FindObjectOfType<GameManagerScript>().experience[numberOfUnit])/4, 0.5));
    }
}
