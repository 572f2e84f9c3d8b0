/*
 * Turns clicks on up to three optional buttons into Confirmed, Denied and Canceled events; a
 * button left unset never raises its event.
 */
using UnityEngine;
using System;

public class ConfirmationDialog : Dialog {

	public Button ConfirmButton;
	public Button DenyButton;
	public Button CancelButton;
	
	/// <summary>
	/// Starting each event with an empty handler lets it be raised with no subscribers.
	/// </summary>
	public event EventHandler Confirmed = delegate {};
	public event EventHandler Denied = delegate {};
	public event EventHandler Canceled = delegate {};
	
	void Awake () {
		if(ConfirmButton != null) {
			ConfirmButton.ButtonClicked += OnConfirmButtonClicked;	
		}
		if(DenyButton != null) {
			DenyButton.ButtonClicked += OnDenyButtonClicked;
		}
		if(CancelButton != null) {
			CancelButton.ButtonClicked += OnCancelButtonClicked;
		}
	}
	
	void OnConfirmButtonClicked ()
	{
		Confirmed(this, EventArgs.Empty);
	}
	
	void OnDenyButtonClicked ()
	{
		Denied(this, EventArgs.Empty);
	}
	
	void OnCancelButtonClicked ()
	{
		Canceled(this, EventArgs.Empty);
	}
}
