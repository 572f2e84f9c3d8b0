/*
 * Fires separate swipe events while the mouse drags this object, once the displacement from a
 * reference point passes the threshold on one axis. Each fire resets the reference to the current
 * point, so one long drag can swipe repeatedly. lastDirection blocks repeating the same direction
 * unless allowMultiple is set. Events go out both by SendMessage and by the matching Action.
 */
using System;
using UnityEngine;

public class Swipe : Gesture
{
	public enum Direction
	{
		None,
		Right,
		Up,
		Left,
		Down,
	}

	public Action<GameObject> OnSwipeRight { get; set; }

	public Action<GameObject> OnSwipeLeft { get; set; }

	public Action<GameObject> OnSwipeUp { get; set; }

	public Action<GameObject> OnSwipeDown { get; set; }

	public bool allowMultiple = false;

	public float horizontalThreshold = 1.00f;
	public float verticalThreshold = 1.00f;

	private Vector3 originalMousePos;
	private Direction lastDirection;

	void OnMouseDown()
	{
		originalMousePos = GetMousePosition();
		lastDirection = Direction.None;
	}
	
	void OnMouseDrag()
	{
		Vector3 currentPos = GetMousePosition();
		float diffX = currentPos.x - originalMousePos.x;
		float diffY = currentPos.y - originalMousePos.y;

		// The checks run in the order right, left, up, down, and at most one fires per frame, so a
		// diagonal move past both thresholds reports the horizontal one.
		if (diffX > horizontalThreshold && CanDragMultiple(Direction.Right))
		{
			originalMousePos = currentPos;
			lastDirection = Direction.Right;

			this.SendMessage("OnSwipeRight", SendMessageOptions.DontRequireReceiver);
			if (OnSwipeRight != null)
			{
				OnSwipeRight(this.gameObject);
			}
		}
		else if (diffX < (-1 * horizontalThreshold) && CanDragMultiple(Direction.Left))
		{
			originalMousePos = currentPos;
			lastDirection = Direction.Left;
			
			this.SendMessage("OnSwipeLeft", SendMessageOptions.DontRequireReceiver);
			if (OnSwipeLeft != null)
			{
				OnSwipeLeft(this.gameObject);
			}
		}
		else if (diffY > verticalThreshold && CanDragMultiple(Direction.Up))
		{
			originalMousePos = currentPos;
			lastDirection = Direction.Up;
			
			this.SendMessage("OnSwipeUp", SendMessageOptions.DontRequireReceiver);
			if (OnSwipeUp != null)
			{
				OnSwipeUp(this.gameObject);
			}
		}
		else if (diffY < (-1 * verticalThreshold) && CanDragMultiple(Direction.Down))
		{
			originalMousePos = currentPos;
			lastDirection = Direction.Down;
			
			this.SendMessage("OnSwipeDown", SendMessageOptions.DontRequireReceiver);
			if (OnSwipeDown != null)
			{
				OnSwipeDown(this.gameObject);
			}
		}
	}
	
	private bool CanDragMultiple(Direction direction)
	{
		// With threshold 1, after a Right swipe further rightward motion fires nothing unless
		// allowMultiple is set, and the reference point stays put. A Left swipe then needs the
		// pointer to pass 1 unit left of where Right fired.
		return allowMultiple || lastDirection != direction;
	}
}
