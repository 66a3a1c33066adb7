/*
 * Holds the text of a popup panel and destroys the panel's GameObject when closed.
 */
using UnityEngine;
using UnityEngine.UI;

public class InfoScript : MonoBehaviour
{
    public Text TowerInformation;

    public void Close()
    {
        Destroy(gameObject);
    }
}
