/*
 * Deactivates this object when the given Button is clicked; the handler is attached in Start and
 * never removed.
 */
using UnityEngine;

public class DisableOnButton : MonoBehaviour 
{
	public Button button;
	
    void Start() 
	{
        if (button != null)
        {
            button.ButtonClicked += OnButtonClicked;
        }
    }

    void OnButtonClicked() 
	{
        gameObject.SetActive(false);
    }
}
