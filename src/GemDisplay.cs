/*
 * Shows a gem as either a disabled or an enabled object, and offers two coroutines: one switches
 * the gem on and plays an award clip, the other hides both objects for a delay, shows the disabled
 * one, then plays a reveal clip.
 */
using UnityEngine;
using System.Collections;
using ZenteNix.Unity.Animation;

public class GemDisplay : MonoBehaviour 
{
    public GameObject DisabledState;
    public GameObject EnabledState;
    public AnimationClip AwardAnimation;
    public AnimationClip SlotRevealAnimation;

    public bool Enabled
    {
        get
        {
            return gemEnabled;
        }
        set
        {
            gemEnabled = value;
            // Keeps exactly one of the two state objects active, matching gemEnabled.
            DisabledState.SetActive(!value);
            EnabledState.SetActive(value);
        }
    }
    
    private bool gemEnabled;
    
    public IEnumerator AnimateAward()
    {
        Enabled = true;
        
        var animComponent = GetComponent<Animation>();
        // Without an Animation component the coroutine ends at once, leaving only the state
        // change.
        if (animComponent != null)
        {
            // Play the animation, and wait.
            animComponent.PlayClip(AwardAnimation);
            yield return StartCoroutine(CustomYields.WaitForAnimation(animComponent));
        }
    }    
    
    public IEnumerator AnimateSlotReveal(float delay = 0)
    {
        // Both objects stay hidden for the whole delay, so the slot looks empty until the reveal
        // starts.
        DisabledState.SetActive(false);
        EnabledState.SetActive(false);
        yield return new WaitForSeconds(delay);
        Enabled = false;
        
        var animComponent = GetComponent<Animation>();
        if (animComponent != null)
        {
            // Play the animation, and wait.
            animComponent.PlayClip(SlotRevealAnimation);
            yield return StartCoroutine(CustomYields.WaitForAnimation(animComponent));
        }
    }
}
