/*
 * Exposes up to three buttons and a coin label as a panel, turning each button's events into
 * public Action hooks that callers subscribe to. Buttons accept input only while the panel is both
 * Interactive and Shown, and changing either flag re-applies that state to every assigned button.
 * Button events are wired once, from Start.
 */
using UnityEngine;
using System;

public class SpinButtonContainer : MonoBehaviour
{
    public TextMesh CoinsText;
    public Button SpinButton;
    public Button PaidButton;
    public Button QuitButton;
    public string DisplayFormat = "{0}";
	
    public Action SpinClicked { get; set; }
    public Action PaidClicked { get; set; }	
    public Action QuitClicked { get; set; }	
    public Action W2ESucceeded { get; set; }
    public Action W2EFailed { get; set; }

    /// <summary>
    /// Each Action starts with an empty delegate, so invoking it with no subscribers does not throw
    /// a null reference.
    /// </summary>
    public SpinButtonContainer()
    {
        SpinClicked += delegate {};
        PaidClicked += delegate {};
        QuitClicked += delegate {};
        W2ESucceeded += delegate {};
        W2EFailed += delegate {};
    }

    /// <summary>
    /// Write-only: formats the value with DisplayFormat, so 5 with "{0} coins" shows "5 coins".
    /// Nothing happens when no label is assigned.
    /// </summary>
    public int CoinCost
    {
        set 
        {
            if(CoinsText != null) 
            {
                CoinsText.text = string.Format(DisplayFormat, value);
            }
        }
    }

    private bool interactive;
    public bool Interactive {
        get { 
            return interactive;
        }

        set {
            interactive = value;
            UpdateButtonsInteractivity();
        }
    }

    private bool shown = false;
    protected bool Shown
    {
        get
        {
            return this.shown;
        }

        set
        {
            this.shown = value;
            UpdateButtonsInteractivity();
        }
    }

    /// <summary>
    /// Rotation, active state and Interactive are restored here, but Shown is left as it was, so a
    /// hidden panel still needs Show before its buttons respond.
    /// </summary>
    public void Reset()
    {
        this.transform.rotation = Quaternion.identity;
        this.gameObject.SetActive(true);
        Interactive = true;
    }

    public void Show()
    {
        this.Shown = true;
    }

    public void Hide()
    {
        this.Shown = false;
    }
    public virtual void OnBecomeActiveState() { }
    public virtual void OnBecomeInactiveState() { }

    void Start()
    {   
        Initialize();
    }

    protected virtual void Initialize()
    {
        if(SpinButton != null)
        {
            // Spin listens to both ButtonUp and ButtonClicked, while the other buttons listen only
            // to ButtonClicked.
            SpinButton.ButtonUp += delegate { SpinClicked(); };
            SpinButton.ButtonClicked += delegate { SpinClicked(); };
        }
			
        if(PaidButton != null)
        {
            PaidButton.ButtonClicked += delegate { PaidClicked(); };
        }
			
        if(QuitButton != null)
        {
            QuitButton.ButtonClicked += delegate { QuitClicked(); };
        }
    }
	
    protected virtual void UpdateButtonsInteractivity()
    {
        // Both flags start false, so buttons stay disabled until Interactive is set true and Show
        // is called, in either order.
        var enabled = this.interactive && this.shown;

        if(SpinButton != null)
        {
            SpinButton.hasInteractivity = enabled;
        }

        if(PaidButton != null)
        {
            PaidButton.hasInteractivity = enabled;
        }
			
        if(QuitButton != null)
        {
            QuitButton.hasInteractivity = enabled;
        }
    }
}
