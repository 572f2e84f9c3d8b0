/*
 * Lets the player retry or close after a canceled purchase by turning two optional button clicks
 * into the TriedAgain and Closed callbacks, and destroys its own game object once the dialog is
 * hidden.
 */
using System;

using UnityEngine;


using Object = UnityEngine.Object;


public class PurchaseCanceledDialog : Dialog 
{

    #region properties
    public System.Action TriedAgain 
    { 
        get; 
        set;
    }
    public System.Action Closed 
    { 
        get; 
        set;
    }
    #endregion

    #region inspecor values

    public Button TryAgainButton;
    public Button CloseButton;

    #endregion


    /// <summary>
    /// Both callbacks start as empty lambdas, so a click with no subscriber still has something to
    /// invoke.
    /// </summary>
    public PurchaseCanceledDialog() 
    {
        TriedAgain += () =>
        {
        };
        Closed += () =>
        {
        };	
    }

    /// <summary>
    /// Each button is optional, and a missing one simply gets no handler.
    /// </summary>
    private void Start() 
    {
        if (TryAgainButton != null) 
        {
            TryAgainButton.ButtonClicked += OnTryAgainButtonClicked;
        }
        if (CloseButton != null) {
            CloseButton.ButtonClicked += OnCloseButtonClicked;
        }
    }

    private void OnTryAgainButtonClicked() 
    {
        TriedAgain();
    }

    private void OnCloseButtonClicked() 
    {
        Closed();
    }


    /// <summary>
    /// Destroys the whole game object, not just this component.
    /// </summary>
    private void OnDialogHidden()
    {
        Destroy(this.gameObject);
    }

}
