/*
 * Sizes the range indicator from the parent tower's range.
 */
using UnityEngine;

public class TowerRangeScript : MonoBehaviour
{
    public Tower selfTower;
    private void Start()
    {
        SetScale();
    }
    public void SetScale()
    {
        // Scale is range divided by 5, e.g. range 10 gives 2.
        GetComponent<Transform>().localScale = new Vector3(GetComponentInParent<TowerScript>().selfTower.range/5, GetComponentInParent<TowerScript>().selfTower.range / 5);
    }
}
