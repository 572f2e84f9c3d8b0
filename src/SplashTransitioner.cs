using UnityEngine;

public class SplashTransitioner : ScreenTransitioner
{
  // A helper attached underneath splash screen controlling when we go back
  // to the standard game board.

  public string InGameSceneName = "BoardScene";

  private void Start()
  {
    Startup startup = this.transform.root.GetComponent<Startup>();
    // With no Startup on the root object, or startup already complete, the transition happens
    // immediately.
    if (startup != null && !startup.IsStartupComplete)
    {
      startup.StartupComplete += OnStartupComplete;
    }
    else
    {
      OnStartupComplete();
    }
  }

  private void OnStartupComplete()
  {
    PersistentGameState persistentState = PlayerSingleton.Instance.GetComponent<PersistentGameState>();
    // Without a saved board, screenName keeps the value already set on ScreenTransitioner.
    if (persistentState.CurrentState != null)
    {
      // Go back to unfinished board, if there already is one.
      this.screenName = InGameSceneName;
    }
    OnTransition();

    DralaNia.Count("loading", "end", null, null,
      DralaNia.StandardCardSelectFields.AddInl("step", "end"));
  }
}
