/*
 * Listens for Escape, which Unity also reports for the Android back button, and shows a localized
 * yes/no alert whose positive choice quits the application.
 */
using ZenteNix.Localization;
using UnityEngine;

/// <summary>
/// Back button handler for root screens.
/// </summary>
public class BackButtonQuitter : MonoBehaviour {
	private void Update() {
		// Checked every frame; each key release calls ShowAlertDialog again.
		if (Input.GetKeyUp(KeyCode.Escape)) {
			LocalizationManager localizationManager = LocalizationManager.Instance;

			AlertDialogs.AlertDialogContext context = new AlertDialogs.AlertDialogContext() {
				Title = localizationManager.GetString("Dialogs.QuitConfirmation.Title"),
				Message = localizationManager.GetString("Dialogs.QuitConfirmation.Message"),
				PositiveMessage = localizationManager.GetString("Dialogs.QuitConfirmation.Yes"),
				NegativeMessage = localizationManager.GetString("Dialogs.QuitConfirmation.No"),
				OnPositiveClick = OnConfirmed
			};

			AlertDialogs.Instance.ShowAlertDialog(context);
		}
	}

	/// <summary>
	/// Signature fits OnPositiveClick; its arguments are ignored.
	/// </summary>
	private void OnConfirmed(object sender, System.EventArgs e) {
		Application.Quit();
	}
}
