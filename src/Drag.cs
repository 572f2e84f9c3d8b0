/*
 * Turns mouse drags on this object into world-space deltas for each frame, sent both by
 * SendMessage and by the OnDrag delegate. On release it reports OnDragStop only if the pointer
 * actually moved. The press stores the start point, and each drag frame measures movement since
 * the last frame. The disable flags zero an axis according to the total displacement from the
 * press point.
 */
using System;
using UnityEngine;

public class Drag : Gesture
{
	public delegate void DragDelegate(GameObject obj, Vector2 delta);

	public DragDelegate OnDrag { get; set; }

	public Action<GameObject> OnDragStop { get; set; }

	public bool disableNegativeX;
	public bool disablePositiveX;
	public bool disableNegativeY;
	public bool disablePositiveY;
	
	private Vector3 _originalMousePos;
	private float _lastX;
	private float _lastY;
	private bool _didDrag;

	void OnMouseDown()
	{
		_originalMousePos = GetMousePosition();
		_lastX = _originalMousePos.x;
		_lastY = _originalMousePos.y;
		_didDrag = false;
	}

	void OnMouseUp()
	{
		if (_didDrag)
		{
			this.SendMessage("OnDragStop", SendMessageOptions.DontRequireReceiver);
			if (OnDragStop != null)
			{
				OnDragStop(this.gameObject);
			}
		}
	}

	void OnMouseDrag()
	{
		Vector3 mousePos = GetMousePosition();
		if (_lastX != mousePos.x || _lastY != mousePos.y)
		{
			_didDrag = true;
			Vector2 deltaMouse = new Vector2(mousePos.x - _lastX, mousePos.y - _lastY);
			Vector2 originalDeltaMouse = new Vector2(mousePos.x - _originalMousePos.x,
			                                         mousePos.y - _originalMousePos.y);
			// Clamping tests displacement from the press, not this frame's motion. With
			// disableNegativeX, a press at x 5, a last x of 3 and a current x of 4 still zeroes
			// the +1 step, because the pointer is left of 5.
			if (disableNegativeX && originalDeltaMouse.x < 0f)
			{
				deltaMouse.x = 0f;
			}
			if (disablePositiveX && originalDeltaMouse.x > 0f)
			{
				deltaMouse.x = 0f;
			}
			if (disableNegativeY && originalDeltaMouse.y < 0f)
			{
				deltaMouse.y = 0f;
			}
			if (disablePositiveY && originalDeltaMouse.y > 0f)
			{
				deltaMouse.y = 0f;
			}
			
			_lastX = mousePos.x;
			_lastY = mousePos.y;

			this.SendMessage("OnDrag", deltaMouse, SendMessageOptions.DontRequireReceiver);
			if (OnDrag != null)
			{
				OnDrag(this.gameObject, deltaMouse);
			}
		}
	}
}
