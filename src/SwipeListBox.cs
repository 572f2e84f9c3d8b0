using UnityEngine;

/// <summary>
/// Touch area (needs a collider) that feeds the pointer's world x to its SwipeList.
/// </summary>
public class SwipeListBox : MonoBehaviour
{
	public SwipeList SwipeList { get; set; }

	private void OnMouseDown()
	{
		if (SwipeList != null)
		{
			SwipeList.Touch(PointerX(), Time.time);
		}
	}

	private void OnMouseDrag()
	{
		if (SwipeList != null)
		{
			SwipeList.Drag(PointerX(), Time.time);
		}
	}

	private void OnMouseUp()
	{
		if (SwipeList != null)
		{
			SwipeList.Release(PointerX(), Time.time);
		}
	}

	private static float PointerX()
	{
		return Camera.main.ScreenToWorldPoint(new Vector3(Input.mousePosition.x, Input.mousePosition.y, 0f)).x;
	}
}
