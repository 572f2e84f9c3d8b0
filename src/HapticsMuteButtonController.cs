/*
 * Keeps a toggle button in step with the HapticsManager mute state. Start plays the animation that
 * matches the current state. Each click flips Muted, counts the matching taxonomy event and
 * replays the animation for the new state.
 */
using UnityEngine;
using ZenteNix.Haptics;

public class HapticsMuteButtonController : MonoBehaviour
{
	public AnimationClip TurnOnAnimation;
	public AnimationClip TurnOffAnimation;
	public Button ToggleButton;

	public string[] ToggleOnTaxonomy;
	public string[] ToggleOffTaxonomy;

	void Start()
	{
		SetButtonText(HapticsManager.Instance.Muted);

		ToggleButton.ButtonClicked += ToggleMute;
	}

	void SetButtonText(bool muted)
	{
		if (muted)
		{
			GetComponent<Animation>().Play(TurnOffAnimation.name);
		}
		else
		{
			GetComponent<Animation>().Play(TurnOnAnimation.name);
		}
	}

	void ToggleMute()
	{
		ToggleHaptics(!HapticsManager.Instance.Muted);
	}

	void ToggleHaptics(bool mute)
	{
		var haptics = HapticsManager.Instance;
		// If the state is unchanged, no stats event is counted and no animation is replayed.
		if (haptics.Muted != mute)
		{
			haptics.Muted = mute;

			// Stats use the new state: muting counts ToggleOffTaxonomy, unmuting counts
			// ToggleOnTaxonomy.
			Stats.Count(haptics.Muted ? ToggleOffTaxonomy : ToggleOnTaxonomy);

			SetButtonText(haptics.Muted);
		}
	}
}
