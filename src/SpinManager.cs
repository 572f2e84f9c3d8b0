using System;
using UnityEngine;
using System.Collections;

public class SpinManager : MonoBehaviour
{
  // A container for managing the various displays for remaining spins in board scene.

  // To add to scene:
  // 1. Connect with post-test prompt's board UI's spinManager.
  // 2. Attach all RemainingSpinNumberDisplay scripts to various SpinManager's spinDisplays.
  // 3. Enter desired number of starting spins in startingSpins.

  [SerializeField]
  private RemainingSpinNumberDisplay[] spinDisplays;  // Various displays for remaining spins counters.

  [SerializeField]
  private int startingSpins;  // Number of spins we start a level with.

  public int StartingSpins
  {
    get
    {
      return startingSpins;
    }
  }

  public RemainingSpinNumberDisplay[] SpinDisplays
  {
    get
    {
      return spinDisplays;
    }
  }

  public bool PulseEnabled
  {
    set
    {
      // There is no getter. The value is pushed to every display, active or not.
      Array.ForEach(
        SpinDisplays,
        display => display.PulseEnabled = value);
    }
  }

  public void Reset(int numSpins)
  {
    Array.ForEach(
      SpinDisplays,
      display => display.SetValue(numSpins));
  }

  public void SetAsInactive()
  {
    Array.ForEach(
      SpinDisplays,
      display => display.SetAsInactive());
  }

  public void Spin(int adjustedSpins)
  {
    // Should be called BEFORE actual, server-side, decrementing of spins.
	  // This is because we begin by intentionally being one greater than
    // (adjustedSpins) everywhere... for aesthetics and code simplicity.
    foreach (RemainingSpinNumberDisplay display in SpinDisplays)
    {
      // Inactive objects can't run coroutines in Unity, so they jump straight to the final value.
      if (display.gameObject.activeInHierarchy)
      {
        // UI is reset at this point and
        // we set it down one to account for being displayed...
        display.StopAllCoroutines();
        // For example, adjustedSpins 5 counts down to 4, matching the count after the server
        // decrements.
        display.StartCoroutine(display.DecrementTo(adjustedSpins - 1));
      }
      else
      {
        // ..here too.
        display.SetValue(adjustedSpins - 1);
      }
    }
  }

  public IEnumerator RevealSpins(int newAdjustedSpins)
  {
    foreach (RemainingSpinNumberDisplay display in SpinDisplays)
    {
      if (display.gameObject.activeInHierarchy)
      {
        display.StopAllCoroutines();
        // Each active display restarts from 0 so the reveal always counts up from empty.
        display.SetValue(0);
        // Active displays count up one after another. This coroutine ends only when the last one
        // finishes.
        yield return display.StartCoroutine(display.IncrementTo(newAdjustedSpins));
      }
      else
      {
        display.SetValue(newAdjustedSpins);
      }
    }
  }

  public void Show(bool immediate)
  {
    foreach (RemainingSpinNumberDisplay display in SpinDisplays)
    {
      // Inactive displays are skipped and keep their previous shown or hidden state.
      if (display.gameObject.activeInHierarchy)
      {
        display.Show(immediate);
      }
    }
  }

  public void Hide(bool immediate)
  {
    foreach (RemainingSpinNumberDisplay display in SpinDisplays)
    {
      if (display.gameObject.activeInHierarchy)
      {
        display.Hide(immediate);
      }
    }
  }
}
