/*
 * Plays the object's default animation every time it is enabled.
 */
using UnityEngine;

public class SettingsHowToController : MonoBehaviour
{
    void OnEnable()
    {
        GetComponent<Animation>().Play();
    }
}
