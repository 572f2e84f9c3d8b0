/*
 * Shows FTUE step dialogs one at a time. While a dialog is open, further requests queue, and when
 * the open one becomes inactive in the hierarchy the next queued dialog is activated.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class FTUEDialogs : MonoBehaviour
{
	[Serializable]
	public class Entry
	{
		public FTUEStep Step;
		public GameObject Dialog;
		public RuntimeConfiguration.Constraint[] Constraints;
	}

	public Entry[] Dialogs;

	private Queue<GameObject> queuedDialogs = new Queue<GameObject>();
	private bool dialogActive = false;

	public Dialog ShowDialog(FTUEStep step)
	{
		foreach (Entry e in Dialogs)
		{
			if (e.Step == step)
			{
				// Uses the first entry for the step whose constraints all hold; if an entry fails
				// its constraints, later entries for the same step are still tried. Returns null
				// when none qualifies.
				if (e.Constraints.All(x => x.IsMet))
				{
					if (dialogActive)
						queuedDialogs.Enqueue(e.Dialog);
					else
						ActivateDialog(e.Dialog);

					return e.Dialog.GetComponent<Dialog>();
				}
			}
		}

        return null;
	}

	private void OnDialogHidden()
	{
		if (queuedDialogs.Count > 0)
		{
			ActivateDialog(queuedDialogs.Dequeue());
		}
		else
		{
			dialogActive = false;
		}
	}

	private void ActivateDialog(GameObject dialog)
	{	
		dialogActive = true;
        dialog.SetActive(true);
		StartCoroutine(WaitForDialog(dialog));
	}
	
	private IEnumerator WaitForDialog(GameObject dialog)
	{
		// Polls every frame, and the dialog counts as hidden once it or any parent is inactive.
		while(dialog.activeInHierarchy)
			yield return 0;

		OnDialogHidden();
	}
}
