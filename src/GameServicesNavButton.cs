using System;
using UnityEngine;
using ZenteNix.GameServices;

/// <summary>
/// Base class for nav buttons that need a game services login. Subclasses supply what is shown once
/// login succeeds.
/// </summary>
public abstract class GameServicesNavButton : MonoBehaviour {
    public CardSelectorTabButton Button;
    public Dialog NotReadyDialog;
    public GameObject Veil;

    protected virtual void OnButtonInitialized() {
        // Do any custom setup you need in here.
        this.Button.Selected = false;
        this.Button.NotificationActive = false;
    }

    void Start() {
        // Hook into the nav button.
        if(this.Button != null) {
            this.Button.ButtonClicked += this.OnNavButtonClicked;
            this.OnButtonInitialized();
        }
    }

    void OnNavButtonClicked() {
        // An explicit tap clears the login suppression, so login is attempted even after an
        // earlier failure.
        PlayerSingleton.Get<GenericDataStore>().SetData(GameServices.SUPPRESS_LOGIN_DATA_KEY,false);

        // Kick off the login process. The initializer will take care of notifying us after login.
        if(this.Veil != null) {
            this.Veil.SetActive(true);
        }
        // A new initializer is created on every tap. The veil is what blocks repeated taps while a
        // login is in progress.
        GameServicesInitializer initializer = new GameServicesInitializer();
        initializer.LoginFinished += this.OnLoginFinished;
        initializer.Start();
    }

    void OnLoginFinished(object sender,System.EventArgs e) {
        GameServicesInitializer initializer = sender as GameServicesInitializer;
        if(initializer != null) {
            initializer.LoginFinished -= this.OnLoginFinished;
        }

        // If the login succeeded, show the appropriate list. Otherwise, notify.
        GameServicesInitializer.LoginFinishedEventArgs args = e as GameServicesInitializer.LoginFinishedEventArgs;
        // If the event args are of an unexpected type, the veil stays up.
        if(args != null) {
            // Disable the veil.
            if(this.Veil != null) {
                this.Veil.SetActive(false);
            }
            if(args.Succeeded) {
                this.OnSuccessfulClick();
            }
            else {
                // After a failure, automatic login prompts are suppressed until the player taps
                // again.
                PlayerSingleton.Get<GenericDataStore>().SetData(GameServices.SUPPRESS_LOGIN_DATA_KEY,true);

                // Show a dialog.
                if(this.NotReadyDialog != null) {
                    Dialog popup = GameObjectUtils.InstantiateChild<Dialog>(this.NotReadyDialog);
                }
            }
        }
    }

    protected abstract void OnSuccessfulClick();
}
