/*
 * Shows the restore result by passing the restored count as the localizer's replacement value.
 */
using UnityEngine;

public class RestoreTransactionsDialog : Dialog
{
	public ZenteNix.Localization.TextLocalizer LocalizedText;

	public void SetRestoredTransactionsCount(int count)
	{
			LocalizedText.SetReplacements(count);
	}
}
