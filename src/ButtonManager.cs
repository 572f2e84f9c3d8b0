/*
 * Shows or hides its GameObject, then broadcasts Activate to it.
 */
using UnityEngine;

public class ButtonManager : MonoBehaviour {

    public void SetButtonActive (bool value) {
        gameObject.SetActive(value);
        gameObject.BroadcastMessage("Activate");
    }
}
