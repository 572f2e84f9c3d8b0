/*
 * Forwards mouse events that reach this object's collider to ProxiedObject by SendMessage, and
 * each kind of event has its own on/off flag. The down and entered fields track press and hover
 * state, so each event is forwarded once per transition. OnMouseUpAsButton is sent only when a
 * release follows a press while the pointer is still inside.
 */
using UnityEngine;

// Allows clicks on other components to behave as if they had clicked on this card.
public class ClickProxy : MonoBehaviour
{
	public bool MouseDown = true;
	public bool MouseUp = true;
	public bool MouseUpAsButton = true;
	public bool MouseExit = true;
	public bool MouseEnter = true;

	public GameObject ProxiedObject;
	
	private bool down;
	private bool entered;
	
	private void Update()
	{
		// Polling the release catches a button-up anywhere on screen, so a press that ends off the
		// collider still clears down. The down check stops a second forward.
		if (Input.GetMouseButtonUp(0))
		{
			OnMouseUp();
		}
	}

	private void OnMouseDown()
	{
		if (!down)
		{
			down = true;
			if (MouseDown && ProxiedObject != null)
				ProxiedObject.SendMessage("OnMouseDown", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void OnMouseUp()
	{
		if (down)
		{
			down = false;
			if (MouseUp && ProxiedObject != null)
				ProxiedObject.SendMessage("OnMouseUp", SendMessageOptions.DontRequireReceiver);
			
			if (entered)
			{
				if (MouseUpAsButton && ProxiedObject != null)
					ProxiedObject.SendMessage("OnMouseUpAsButton", SendMessageOptions.DontRequireReceiver);
			}
		}
	}
	
	private void OnMouseExit()
	{
		if (entered)
		{
			entered = false;
			if (MouseExit && ProxiedObject != null)
				ProxiedObject.SendMessage("OnMouseExit", SendMessageOptions.DontRequireReceiver);
		}
	}
	
	private void OnMouseEnter()
	{
		if (!entered)
		{
			entered = true;
			if (MouseEnter && ProxiedObject != null)
				ProxiedObject.SendMessage("OnMouseEnter", SendMessageOptions.DontRequireReceiver);
		}
	}
}
