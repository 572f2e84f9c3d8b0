/*
 * Base for components that react to a Button; subclasses override the three empty handlers.
 */
using UnityEngine;

public class ButtonResponder : MonoBehaviour
{
    public Button button;

	void OnEnable()
	{
        // Subscribing here and unsubscribing in OnDisable means a disabled responder gets no
        // events, and re-enabling never adds a handler twice.
        if(button != null)
		{
            button.ButtonClicked += OnButtonClick;
            button.ButtonDown += OnButtonDown;
            button.ButtonUp += OnButtonUp;
		}
	}

	void OnDisable()
	{
        if (button != null)
		{
            button.ButtonClicked -= OnButtonClick;
            button.ButtonDown -= OnButtonDown;
            button.ButtonUp -= OnButtonUp;
		}
	}

    protected virtual void OnButtonClick()
	{

	}

	protected virtual void OnButtonDown()
	{
		
	}
	
	protected virtual void OnButtonUp()
	{
		
	}
}
