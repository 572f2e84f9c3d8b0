/*
 * Switches between screen GameObjects that are direct children of this object, choosing them by
 * name. TransitionToScreen animates the current screen out and the named one in, and deactivates
 * the rest. It relies on each screen's optional ScreenTransition component to report when an
 * animation ends. Asking for the screen already showing replays it out and in through a
 * ReTransitioner. Each step is announced to the screen through SendMessage and to listeners
 * through the four public Action properties.
 */
using UnityEngine;
using System;
using System.Collections;

public class GameStateSwitch : MonoBehaviour
{
    /// <summary>
    /// Replays out and then in on one screen, chaining the stages through ScreenTransition events
    /// and raising its own Action at each stage. With no ScreenTransition, the next stage is called
    /// directly with null, so the whole sequence runs synchronously inside Start. The screen is
    /// never deactivated along the way.
    /// </summary>
    private class ReTransitioner
    {
        public ReTransitioner(GameObject screen, string screenName)
        {
            Screen = screen;
            ScreenName = screenName;
        }

        #region Public Property Methods
        public GameObject Screen { get; private set; }
        public string ScreenName { get; private set; }

        public Action<ReTransitioner> ScreenTransitionOut { get; set; }
        public Action<ReTransitioner> ScreenTransitionOutFinished { get; set; }
        public Action<ReTransitioner> ScreenTransitionIn { get; set; }
        public Action<ReTransitioner> ScreenTransitionInFinished { get; set; }
        #endregion

        #region Public Methods
        public void Start()
        {
            ScreenTransition transition = Screen.GetComponent<ScreenTransition>();
            if (transition != null)
            {
                transition.TransitionOutFinished += OnReTransitionOutFinished;
            }
            Screen.SendMessage("OnScreenTransitionOut", ScreenName, SendMessageOptions.DontRequireReceiver);
            if (ScreenTransitionOut != null)
            {
                ScreenTransitionOut(this);
            }

            if (transition == null)
            {
                OnReTransitionOutFinished(null);
            }
        }
        #endregion

        #region Event Handlers
        /// <summary>
        /// Each handler unsubscribes itself from the transition passed in, so one Start produces
        /// one pass. The in-finished handler is attached only after the out stage ends.
        /// </summary>
        private void OnReTransitionOutFinished(ScreenTransition transition)
        {
            if (transition != null)
            {
                transition.TransitionOutFinished -= OnReTransitionOutFinished;
                transition.TransitionInFinished += OnReTransitionInFinished;
            }

            if (ScreenTransitionOutFinished != null)
            {
                ScreenTransitionOutFinished(this);
            }

            // The in message carries the screen's own name, as the out message did, since the
            // screen being left and the one entered are the same.
            Screen.SendMessage("OnScreenTransitionIn", ScreenName, SendMessageOptions.DontRequireReceiver);
            if (ScreenTransitionIn != null)
            {
                ScreenTransitionIn(this);
            }

            if (transition == null)
            {
                OnReTransitionInFinished(null);
            }
        }

        private void OnReTransitionInFinished(ScreenTransition transition)
        {
            if (transition != null)
            {
                transition.TransitionInFinished -= OnReTransitionInFinished;
            }
            Screen.SendMessage("OnScreenTransitionInFinished");
            if (ScreenTransitionInFinished != null) {
                ScreenTransitionInFinished(this);
            }
        }
        #endregion
    }

    #region Public Properties
    public string initialState;
    public CoinPurse coinPurse;
    public Action<GameObject> ScreenTransitionIn { get; set; }
    public Action<GameObject> ScreenTransitionInFinished { get; set; }
    public Action<GameObject> ScreenTransitionOut { get; set; }
    public Action<GameObject> ScreenTransitionOutFinished { get; set; }
    /// <summary>
    /// Every set shifts the old value into PreviousState, even when the new name equals the old
    /// one.
    /// </summary>
    public string CurrentState
    {
        get { return currentState; }
        set
        {
            previousState = currentState;
            currentState = value;
        }
    }
    public string PreviousState
    {
        get { return previousState; }
    }

    private string currentState;
    private string previousState;
    #endregion

    #region Private Methods
    private void SetInitialScreen(string initialScreen)
    {
        initialState = initialScreen;
    }

    /// <summary>
    /// Runs as a coroutine for a loaded screen. Every screen is first deactivated through the
    /// non-current branch of TransitionScreenOut. Only the one named by initialState becomes
    /// current, and after waiting for the end of the frame it is transitioned in with "None" as the
    /// previous state name.
    /// </summary>
    private IEnumerator OnSceneRootLoaded(GameObject scene)
    {
        if (scene.activeInHierarchy) {
            scene.SendMessage("OnScreenLoaded", SendMessageOptions.DontRequireReceiver);
        }
        TransitionScreenOut(scene, false, initialState);
        if(scene.name == initialState)
        {
            CurrentState = initialState;
            yield return new WaitForEndOfFrame();
            TransitionScreenIn(scene, "None");
        }
    }

    private void OnTransitionToScreen(string screenName)
    {
        TransitionToScreen(screenName);
    }

    private void TransitionToScreen(string screenName)
    {
        coinPurse.SynchronizeModelAndView();

        // The loop reads CurrentState as the screen being left, since it is reassigned only after
        // the loop. Example: going from "Menu" to "Game", the Menu child animates out told "Game"
        // and the Game child comes in told "Menu". Every other child is deactivated, and
        // afterwards CurrentState is "Game" and PreviousState is "Menu".
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform t = transform.GetChild(i);
            // Choosing the screen already current replays it through a ReTransitioner instead of
            // the plain in path; PreviousState then becomes that same name.
            if (t.name == screenName && screenName == CurrentState)
            {
                ReTransitioner reTransitioner = new ReTransitioner(t.gameObject, CurrentState);
                reTransitioner.ScreenTransitionOut += OnReTransitionerTransitionOut;
                reTransitioner.ScreenTransitionOutFinished += OnReTransitionerTransitionOutFinished;
                reTransitioner.ScreenTransitionIn += OnReTransitionerTransitionIn;
                reTransitioner.ScreenTransitionInFinished += OnReTransitionerTransitionInFinished;
                reTransitioner.Start();
            }
            else if(t.name == screenName)
            {
                TransitionScreenIn(t.gameObject, CurrentState);
            }
            else
            {
                TransitionScreenOut(t.gameObject, t.name == CurrentState, screenName);
            }
        }

        if (GoogleAnalyticsV4.getInstance () != null) {
            GoogleAnalyticsV4.getInstance ().LogScreen (screenName);
        }
        CurrentState = screenName;
    }

    /// <summary>
    /// These four forwarders detach themselves on their first call and pass the replayed screen on
    /// to the switch's public actions, so listeners see a replay as an ordinary out and in.
    /// </summary>
    private void OnReTransitionerTransitionOut(ReTransitioner reTransitioner)
    {
        reTransitioner.ScreenTransitionOut -= OnReTransitionerTransitionOut;
        if (ScreenTransitionOut != null)
            ScreenTransitionOut(reTransitioner.Screen);
    }

    private void OnReTransitionerTransitionOutFinished(ReTransitioner reTransitioner)
    {
        reTransitioner.ScreenTransitionOutFinished -= OnReTransitionerTransitionOutFinished;
        if (ScreenTransitionOutFinished != null)
            ScreenTransitionOutFinished(reTransitioner.Screen);
    }

    private void OnReTransitionerTransitionIn(ReTransitioner reTransitioner)
    {
        reTransitioner.ScreenTransitionIn -= OnReTransitionerTransitionIn;
        if (ScreenTransitionIn != null)
            ScreenTransitionIn(reTransitioner.Screen);
    }

    private void OnReTransitionerTransitionInFinished(ReTransitioner reTransitioner)
    {
        reTransitioner.ScreenTransitionInFinished -= OnReTransitionerTransitionInFinished;
        if (ScreenTransitionInFinished != null)
            ScreenTransitionInFinished(reTransitioner.Screen);
    }

    /// <summary>
    /// Activates the screen first, then hooks OnTransitionInFinished. With no ScreenTransition
    /// component, neither OnScreenTransitionInFinished nor ScreenTransitionInFinished follows from
    /// this path.
    /// </summary>
    private void TransitionScreenIn(GameObject screen, string oldStateName)
    {
        screen.SetActive(true);
        ScreenTransition transition = screen.GetComponent<ScreenTransition>();
        if (transition != null)
        {
            transition.TransitionInFinished += OnTransitionInFinished;
        }
        screen.SendMessage("OnScreenTransitionIn", oldStateName, SendMessageOptions.DontRequireReceiver);
        if (ScreenTransitionIn != null)
            ScreenTransitionIn(screen);
    }

    /// <summary>
    /// Only the screen being left gets messages and an animation. It stays active until its
    /// ScreenTransition reports the end, or is deactivated at once when it has none, and unused
    /// assets are unloaded in both cases. Any other screen is simply deactivated without messages.
    /// </summary>
    private void TransitionScreenOut(GameObject screen, bool isCurrentState, string newState)
    {
        if (isCurrentState)
        {
            ScreenTransition transition = screen.GetComponent<ScreenTransition>();
            if (transition != null)
            {
                transition.TransitionOutFinished += OnTransitionOutFinished;
            }
            screen.SendMessage("OnScreenTransitionOut", newState, SendMessageOptions.DontRequireReceiver);
            if (ScreenTransitionOut != null)
            {
                ScreenTransitionOut(screen);
            }
            if (transition == null) {
                screen.SetActive(false);
            }
            Resources.UnloadUnusedAssets();
        }
        else
        {
            screen.SetActive(false);
        }
    }

    private void OnTransitionInFinished(ScreenTransition transition)
    {
        transition.TransitionInFinished -= OnTransitionInFinished;
        transition.Screen.SendMessage("OnScreenTransitionInFinished");
        if (ScreenTransitionInFinished != null)
            ScreenTransitionInFinished(transition.Screen);
    }

    /// <summary>
    /// ScreenTransitionOutFinished runs while the screen is still active; the screen is deactivated
    /// only afterwards.
    /// </summary>
    private void OnTransitionOutFinished(ScreenTransition transition)
    {
        transition.TransitionOutFinished -= OnTransitionOutFinished;
        if (ScreenTransitionOutFinished != null)
            ScreenTransitionOutFinished(transition.Screen);
        transition.Screen.SetActive(false);
    }
    #endregion
}
