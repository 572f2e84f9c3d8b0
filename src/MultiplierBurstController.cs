/*
 * Shows a multiplier burst with its value text. SetMultiplier records the new value and keeps the
 * previous one. AnimateMultiplierChange then plays an appear or increment clip between the two,
 * while AnimateImmediately jumps straight to the end state with no animation.
 */
using UnityEngine;
using System.Collections;
using ZenteNix.Unity.Animation;

public class MultiplierBurstController : MonoBehaviour
{
    public GameObject Burst;
    public GameObject CurrentMultiplierText;
    public GameObject LastMultiplierText;
    public AnimationClip AppearAnimation;
    public AnimationClip IncrementAnimation;

    const float maxMultiplier = 9;

    float currentMultiplier = 1;
    float lastMultiplier = 1;

    void OnEnable()
    {
        // While the multiplier is 1, the burst and both texts start hidden.
        if (currentMultiplier == 1)
        {
            Burst.SetActive(false);
            CurrentMultiplierText.SetActive(false);
            LastMultiplierText.SetActive(false);
        }
    }

    public void SetMultiplier(float multiplier)
    {
        // Only an upper bound is applied: SetMultiplier(12) with current 3 leaves last at 3 and
        // current at 9.
        float clampedMultiplier = Mathf.Min(multiplier, maxMultiplier);
        lastMultiplier = currentMultiplier;
        currentMultiplier = clampedMultiplier;
    }

    public void AnimateImmediately()
    {
        if (currentMultiplier == 1)
        {
            Burst.SetActive(false);
            CurrentMultiplierText.SetActive(false);
            LastMultiplierText.SetActive(false);
        }
        else
        {
            Burst.SetActive(true);
            CurrentMultiplierText.SetActive(true);
            LastMultiplierText.SetActive(false);
            setMultiplierText(CurrentMultiplierText, currentMultiplier);
        }
    }

    public IEnumerator AnimateMultiplierChange()
    {
        // Nothing happens when the value did not change, e.g. after two SetMultiplier calls with
        // the same value.
        if (currentMultiplier != lastMultiplier)
        {
            Burst.SetActive(true);
            CurrentMultiplierText.SetActive(true);
            LastMultiplierText.SetActive(false);
            setMultiplierText(CurrentMultiplierText, currentMultiplier);
            setMultiplierText(LastMultiplierText, lastMultiplier);

            if (GetComponent<Animation>() != null)
            {
                // Coming from 1 the burst appears, and from any other value it increments. Sample
                // applies the clip's first frame at once, before the wait starts.
                AnimationClip clip = (lastMultiplier == 1) ? AppearAnimation : IncrementAnimation;
                GetComponent<Animation>().PlayClip(clip, PlayMode.StopAll);
                GetComponent<Animation>().Sample();
                yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), clip.name));
            }    
        }
    }
    
    void setMultiplierText(GameObject textContainer, float multiplier)
    {
        // Text objects without a TextFormatter are skipped silently.
        TextFormatter tf = textContainer.GetComponent<TextFormatter>();
        if (tf != null)
        {
            tf.SetTextByParams(multiplier);
        }
    }
}
