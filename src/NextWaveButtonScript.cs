/*
 * Hides or shows the assigned button object by toggling its active state.
 */
using UnityEngine;
using UnityEngine.UI;

public class NextWaveButtonScript : MonoBehaviour
{
    public GameObject button;

    public void CloseButton()
    {
        button.SetActive(false);
    }
    public void OpenButton()
    {
        button.SetActive(true);
    }
}
