using UnityEngine;
using System.Collections;

public class ScreenTransitioner : MonoBehaviour
{
    public SceneRoot sceneRoot;
    public string screenName;
    public float delaySeconds;

    /// <summary>
    /// Uses the screenName field, so it can be wired from the inspector.
    /// </summary>
    public void OnTransition()
    {
        // There is no way to pass parameters in messages via the inspector in
        // Unity, so trigger on a parameterless method that internally has the
        // screen name.
        // http://answers.unity3d.com/questions/265606/sendmessage-with-arguments.html
        StartCoroutine(CoTransition(screenName));
    }

    public void TransitionTo(string screenName)
    {
        StartCoroutine(CoTransition(screenName));
    }

    /// <summary>
    /// With a delay of zero or less, the transition happens in the same frame. Disabling this
    /// object during the wait stops the coroutine, so no transition happens.
    /// </summary>
    IEnumerator CoTransition(string screenName)
    {
        if (delaySeconds > 0)
        {
            yield return new WaitForSeconds(delaySeconds);
        }

        sceneRoot.TransitionTo(screenName);
    }
}
