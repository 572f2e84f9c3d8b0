/*
 * Switches the settings menu between Top, Connect and HowTo panes with a start/end animation pair.
 * StateMapping links each state to a pane object. showCorrectPane activates the object or objects
 * mapped to the current state and deactivates the rest.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class SettingsMenuController : MonoBehaviour {
    public enum SettingsMenuState { Top, Connect, HowTo }
    [System.Serializable]
    public class SettingsState {
        public SettingsMenuState state;
        public GameObject gameObject; //only one is ever active
    }
    public AnimationClip transitionStart;
    public AnimationClip transitionEnd;

    private SettingsMenuState currentState;
    private GameObject currentPane;
    public List<SettingsState> StateMapping = new List<SettingsState>();

	void PerformTransition(SettingsMenuState toState) {
        StartCoroutine(transitionHelper(toState));
    }
    /// <summary>
    /// Does nothing when transitionStart is unset, leaving the state unchanged. Otherwise the pane
    /// swaps after the start animation finishes and before the end animation plays.
    /// </summary>
    IEnumerator transitionHelper(SettingsMenuState toState) {
        if (transitionStart != null) {
            GetComponent<Animation>().Play(transitionStart.name);
            yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>()));
            currentState = toState;
            showCorrectPane();
            GetComponent<Animation>().Play(transitionEnd.name);
        }
    }

    void TransitionConnect() {
        PerformTransition(SettingsMenuState.Connect);
    }
    void TransitionHow() {
        PerformTransition(SettingsMenuState.HowTo);
    }
    void TransitionTop() {
        PerformTransition(SettingsMenuState.Top);
    }

    /// <summary>
    /// Every enable resets the menu to the Top pane without an animation.
    /// </summary>
    void OnEnable() {
        currentState = SettingsMenuState.Top;
        showCorrectPane();
    }

    /// <summary>
    /// Each mapping entry is set active only if its state matches, so duplicate entries for one
    /// state are all shown.
    /// </summary>
    void showCorrectPane() {
        foreach (SettingsState s in StateMapping) {
            s.gameObject.SetActive(s.state == currentState);
        }
    }

}
