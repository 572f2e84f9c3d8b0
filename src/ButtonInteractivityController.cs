/*
 * Applies HasInteractivity to every Button below this object, including inactive ones. It does so
 * when SetInteractivity is called, or when LateUpdate sees the field differ from the last value
 * applied.
 */
using UnityEngine;

public class ButtonInteractivityController : MonoBehaviour 
{
	public bool HasInteractivity;
	public bool SetOnStart;

	private	bool	lastHasInteractivity;

	public void SetInteractivity(bool hasInteractivity)
	{
		lastHasInteractivity = hasInteractivity;

		Button[] buttons = GetComponentsInChildren<Button>(true);
		foreach (Button b in buttons)
		{
			b.hasInteractivity = hasInteractivity;
		}
	}
	
	private void Start()
	{
		if (SetOnStart)
		{
			SetInteractivity(HasInteractivity);
		}
	}

	private void LateUpdate()
	{
		// lastHasInteractivity starts false, so a true HasInteractivity is applied on the first
		// LateUpdate even without SetOnStart.
		if (HasInteractivity != lastHasInteractivity)
		{
			SetInteractivity(HasInteractivity);
		}
	}
}
