/*
 * Destroys its own game object duration seconds after Start, so spawned effects expire.
 */
using UnityEngine.UI;
using UnityEngine;

public class EffectScript : MonoBehaviour
{
    //--------------------------------------------
    public float duration;
    //--------------------------------------------
    void Start()
    {
        Destroy(gameObject, duration);
    }
}
