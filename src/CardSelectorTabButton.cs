/*
 * A tab button that swaps its selected and unselected child objects and shows or hides a
 * notification icon. Each click logs a UI-action stat with its token before the base click
 * handling runs.
 */
using UnityEngine;
using System;


public class CardSelectorTabButton : Button {
	
	public GameObject SelectedState;
	public GameObject UnselectedState;
	public NotificationIconController NotificationIcon;
	public string ClickTrackToken;

	/// <summary>
	/// Write-only: the state is not stored, so it cannot be read back.
	/// </summary>
	public bool Selected {
		set {
			if (SelectedState != null) {
				SelectedState.SetActive (value);
			}
			if (UnselectedState != null) {
				UnselectedState.SetActive (!value);
			}
		}
	}
	
	public bool NotificationActive {
		get {
			return NotificationIcon != null && NotificationIcon.Active;
		}
		set {
			if (NotificationIcon != null) {
				NotificationIcon.gameObject.SetActive(value);
			}
		}
	}
	
	public void UseNotification() {
		// The used effect plays only while the icon reports itself active.
		if (NotificationActive) {
			NotificationIcon.ShowUsedEffect();
		}
	}
	
	protected override void OnClicked ()
	{
		Stats.Count (CommonTaxonomy.UI_ACTIONS, "nav_tabs", ClickTrackToken);

		base.OnClicked ();
	}
}
