/*
 * Gives gestures the mouse position in world space through the main camera.
 */
using UnityEngine;

public class Gesture : MonoBehaviour
{
	protected Vector3 GetMousePosition()
	{
		return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0));
	}
}
