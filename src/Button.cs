/*
 * Turns mouse input on its collider into press, release and click events. These go both to the C#
 * actions and, by SendMessage, to sibling components. A press is accepted only while Clickable is
 * true, and it marks the button as held. Leaving the collider while held sends an up event and
 * cancels the click; releasing over the collider while held sends the click instead.
 */
using UnityEngine;
using System;

public class Button : MonoBehaviour
{
    public System.Action ButtonClicked  { get; set; }
    public System.Action ButtonDown     { get; set; }
    public System.Action ButtonUp       { get; set; }

    public bool hasInteractivity = true;

    public float cooldownSeconds;

    public bool UseHaptics = true;

    public bool Clickable
    { 
        get 
        { 
            // With cooldownSeconds 0.5 and a click at time 10.0, presses are refused until
            // Time.time reaches 10.5.
            return hasInteractivity && Time.time >= _clickTime + cooldownSeconds;
        } 
    }

    /// <summary>
    /// Negative infinity lets the first press pass the cooldown check.
    /// </summary>
    private float _clickTime = Mathf.NegativeInfinity;

    void OnMouseDown()
    {
		OverButton();
    }

    void OnMouseExit()
    {
		OffButton();
    }

	void OnMouseUpAsButton() 
	{
		// Only a press accepted by OverButton can end in a click, because dragging off clears
		// _isHolding first.
		if (_isHolding)
		{
			_isHolding = false;
			OnClicked();
		}
	}

	void OverButton()
	{
		if (Clickable)
		{
			_isHolding = true;
			OnDown();
		}
	}

	void OffButton()
	{
		if (_isHolding)
		{
			_isHolding = false;

			OnUp();
		}
	}

	protected virtual void OnClicked()
	{
        // Recorded before the handlers run, so the cooldown counts from this click.
        _clickTime = Time.time;

        if (ButtonClicked != null)
		{
            ButtonClicked();
        }

		SendMessage("OnButtonClicked", SendMessageOptions.DontRequireReceiver);

		if (PlayClickSoundAutomatically)
		{
			PlayClickSound();
		}

		if (UseHaptics)
		{
			ZenteNix.Haptics.HapticsManager.Instance.PlayEffect("button-tap", -1f);
		}
	}

	protected virtual void OnDown()
	{
		if (ButtonDown != null)
		{
			ButtonDown();
		}

		SendMessage("OnButtonDown", SendMessageOptions.DontRequireReceiver);
	}

	protected virtual void OnUp()
	{
		if (ButtonUp != null)
		{
			ButtonUp();
		}

		SendMessage("OnButtonUp", SendMessageOptions.DontRequireReceiver);
	}

	public void PlayClickSound()
	{
		if (GetComponent<AudioSource>() != null && ClickSound != null)
		{
			GetComponent<AudioSource>().clip = ClickSound;
			GetComponent<AudioSource>().Play();
		}
	}

	void Awake()
	{
		// Keeps the source from playing on load; PlayClickSound assigns the clip before each play.
		if (GetComponent<AudioSource>() != null)
		{
			GetComponent<AudioSource>().playOnAwake = false;
		}
	}

    bool _isHolding;

	public AudioClip ClickSound;
    public bool PlayClickSoundAutomatically;
}
