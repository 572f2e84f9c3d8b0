/*
 * Keeps a mute button in step with the shared SoundManager's Muted flag. Start plays the animation
 * for the current state and subscribes to clicks, and each click flips Muted, records a stats
 * count and replays the matching animation.
 */
using UnityEngine;

public class MuteButtonController : MonoBehaviour
{
    public AnimationClip TurnOnAnimation;

    public AnimationClip TurnOffAnimation;

    public Button ToggleButton;

    public string[] ToggleOnTaxonomy;

    public string[] ToggleOffTaxonomy;

    void Start()
    {
        var soundManager = SoundSingleton.Instance.GetComponent<SoundManager>();
        SetButtonText(soundManager.Muted);

        ToggleButton.ButtonClicked += ToggleMute;
    }

    private void SetButtonText(bool muted)
    {
        if (muted)
        {
            // Muted shows the "off" animation. Play looks clips up by name, so both clips must
            // belong to this object's Animation component.
            GetComponent<Animation>().Play(TurnOffAnimation.name);
        }
        else
        {
            GetComponent<Animation>().Play(TurnOnAnimation.name);
        }
    }

    private void ToggleMute()
    {
        ToggleSound(!SoundSingleton.Instance.GetComponent<SoundManager>().Muted);
    }

    private void ToggleSound(bool mute) {

        var soundManager = SoundSingleton.Instance.GetComponent<SoundManager>();
        // Only a real state change is counted and animated.
        if (soundManager.Muted != mute)
        {
            soundManager.Muted = mute;
            // Muted is read after assignment, so muting counts ToggleOffTaxonomy.
            Stats.Count(soundManager.Muted ? ToggleOffTaxonomy : ToggleOnTaxonomy);

            SetButtonText(soundManager.Muted);
        }
    }
}
