using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Builds the map of levelNumber from its level text and keeps its path in walking order.
/// </summary>
public class LevelManagerScript : MonoBehaviour
{
    public int levelNumber;
    public List<GameObject> wayPoints = new List<GameObject>();
    public GameObject cellPrefab;

    public string[] LoadLevelText(int levelNumber)
    {
        return Resources.Load<TextAsset>("Levels/Level" + levelNumber).text.Split('\n');
    }

    /// <summary>
    /// Lines 0 to 13 are the map rows from the top, one cell a character one unit apart: 0 is
    /// ground, 1 path, and letters are the path's waypoints in alphabetical order.
    /// </summary>
    public void CreateLevel()
    {
        string[] levelText = LoadLevelText(levelNumber);
        SortedDictionary<char, GameObject> points = new SortedDictionary<char, GameObject>();
        for (int row = 0; row < 14; row++)
        {
            string line = levelText[row].TrimEnd();
            for (int column = 0; column < line.Length; column++)
            {
                GameObject cell = Instantiate(cellPrefab);
                cell.transform.position = new Vector3(column, -row);
                cell.GetComponent<CellScript>().isGround = line[column] == '0';
                if (char.IsLetter(line[column]))
                    points[line[column]] = cell;
            }
        }
        wayPoints = new List<GameObject>(points.Values);
    }
}
