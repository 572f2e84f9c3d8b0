/*
 * On click, counts StatsTaxonomy when it has entries, then hides Dialog; each step is skipped when
 * its field is unset.
 */
using System;
using UnityEngine;

public class CloseDialogButtonResponder : ButtonResponder
{
    public Dialog Dialog;
	public string[] StatsTaxonomy;
	
    protected override void OnButtonClick()
	{
		if (StatsTaxonomy != null && StatsTaxonomy.Length > 0)
		{
			Stats.Count(StatsTaxonomy);
		}
		
        if (Dialog != null)
        {
            Dialog.Hide();
        }
	}
}
