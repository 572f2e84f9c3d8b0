/*
 * Shows a non-negative counter using two text fields and clips on the Animation component.
 * Transition coroutines put the old and new numbers in CurrentText and NextText, play a clip, wait
 * for it to end, then let SetValue settle both texts on the final number. Active, inactive, show
 * and hide clips change presentation, with isActive and isHidden deciding which may play. The
 * warning clip starts only from UpdatePulse: when the display is active, pulsing is on, nothing
 * else plays and the number is at or below WarningThreshold. Otherwise UpdatePulse resets the
 * scale to one.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using ZenteNix;
using ZenteNix.Unity.Animation;

public class RemainingSpinNumberDisplay : MonoBehaviour {
  //=============== PUBLIC PROPERTIES ==============//

  public TextFormatter CurrentText;
  public TextFormatter NextText;
  public AnimationClip DecrementAnimation;
  public AnimationClip IncrementAnimation;
  public AnimationClip ActiveAnimation;
  public AnimationClip InactiveAnimation;
  public AnimationClip ShowAnimation;
  public AnimationClip HideAnimation;
  public AnimationClip WarningAnimation;
  public int WarningThreshold = 3;

  public int CurrentNumber { get; private set; }

  public bool PulseEnabled {
    get {
      return __pulseEnabled;
    }
    // Either value stops a running warning clip; a new one can start only from the next
    // UpdatePulse.
    set {
      __pulseEnabled = value;
      if (GetComponent<Animation>().IsPlaying (WarningAnimation.name)) {
        AnimationExtensions.FinishCurrent (GetComponent<Animation>());
        GetComponent<Animation>().Stop();
      }
    }
  }

  //=============== PUBLIC FUNCTIONS ==============//

  public void SetValue(int number) {
    // Negative input shows as 0.
    number = Mathf.Max(0, number);

    CurrentText.SetTextByParams(number);
    NextText.SetTextByParams(number);
    CurrentText.gameObject.SetActive(true);
    NextText.gameObject.SetActive(false);

    CurrentNumber = number;

    UpdatePulse();
  }
  
  public IEnumerator DecrementTo(int newNumber) {
    // Resetting to the shown number first discards text left by an interrupted transition;
    // CurrentNumber then holds the target for the whole clip.
    SetValue(CurrentNumber);
    NextText.SetTextByParams(newNumber);
    CurrentNumber = newNumber;
    
    GetComponent<Animation>().PlayClip(DecrementAnimation);
    yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), DecrementAnimation.name));

    SetValue(newNumber);
  }

  public IEnumerator IncrementTo(int newNumber) {
    // If newNumber is not above CurrentNumber the loop is skipped and the final SetValue jumps
    // straight to it.
    SetValue(CurrentNumber);
    
    // Steps one value at a time up to newNumber, then the final SetValue settles on it. Example:
    // 3 to 6 animates 4, 5 and 6.
    for (int i = CurrentNumber + 1; i <= newNumber; i++) {
      CurrentText.SetTextByParams(i - 1);
      NextText.SetTextByParams(i);
      CurrentNumber = i;
      
      GetComponent<Animation>().PlayClip(IncrementAnimation);
      yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), IncrementAnimation.name));
    }

    SetValue(newNumber);
  }

  public IEnumerator SetAsActive() {
    isActive = true;
    
    GetComponent<Animation>().PlayClip(ActiveAnimation);
    yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), ActiveAnimation.name));

    // The pulse is checked only after the clip ends, because UpdatePulse starts no warning while
    // anything is playing.
    UpdatePulse();
  }
  
  public void SetAsInactive() {
    isActive = false;
    
    // The inactive clip is skipped while hidden or mid-decrement, so it neither shows a hidden
    // display nor interrupts the count.
    if (!isHidden && !GetComponent<Animation>().IsPlaying(DecrementAnimation.name)) {
      GetComponent<Animation>().PlayClip(InactiveAnimation);
    }
  }
  
  public void Show(bool immediate) {
    isHidden = false;

    AnimationExtensions.FinishCurrent(GetComponent<Animation>());
    GetComponent<Animation>().PlayClip(ShowAnimation);
    if (immediate) {
      AnimationExtensions.FinishCurrent(GetComponent<Animation>());
    }
  }

  public void Hide(bool immediate) {
    isHidden = true;

    AnimationExtensions.FinishCurrent(GetComponent<Animation>());
    GetComponent<Animation>().PlayClip(HideAnimation);
    if (immediate) {
      AnimationExtensions.FinishCurrent(GetComponent<Animation>());
    }
  }

  //=============== PRIVATE PROPERTIES ==============//

  bool isHidden;
  /// <summary>
  /// The display starts active with pulsing enabled, so low numbers warn without any setup call.
  /// </summary>
  bool isActive  = true;
  bool __pulseEnabled = true;

  //=============== INTERNAL FUNCTIONS ==============//

  void UpdatePulse() {
    if (isActive && PulseEnabled && !GetComponent<Animation>().isPlaying && CurrentNumber <= WarningThreshold) {
        GetComponent<Animation>().PlayClip(WarningAnimation);
    } else {
      // Together with OnEnable, this clears any scale an earlier clip left behind whenever no
      // warning starts.
      transform.localScale = Vector3.one;
    }
  }

  void OnEnable() {
    transform.localScale = Vector3.one;
  }

}
