/*
 * On click, sets Target active or inactive according to ActiveState; subclasses can override
 * OnSetActive, which runs only when Target is set.
 */
using UnityEngine;

public class SetActiveOnButton : ButtonResponder
{
	public GameObject Target;
	public bool ActiveState = true;
	
	protected override void OnButtonClick()
	{
		if (Target != null)
		{
			OnSetActive();
		}
	}
	
	protected virtual void OnSetActive()
	{
		Target.SetActive(ActiveState);
	}
}
