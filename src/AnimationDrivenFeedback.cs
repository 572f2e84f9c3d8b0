/*
 * Plays the attached Animation as feedback and sets Complete once _hasFocus clears. The flag
 * clears when the clip stops or when LoseFocus is called first.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(Animation))]
public class AnimationDrivenFeedback : InGameFeedback
{
    public bool destroyOnFinish = true;

    bool _hasFocus = true;

    public override void ShowFeedback()
    {
        base.ShowFeedback();

        StartCoroutine(CoShowFeedback());
    }

    IEnumerator CoShowFeedback()
    {
        StartCoroutine(PlayAnimation());

        while (_hasFocus)
            yield return null;

        Complete = true;
    }

    public void LoseFocus()
    {
        _hasFocus = false;
    }

    IEnumerator PlayAnimation()
    {
        GetComponent<Animation>().Play();

        do
        {
            yield return null;
        }
        while (GetComponent<Animation>().isPlaying);

        _hasFocus = false;

        // With destroyOnFinish set, the object is destroyed when playback ends, even if LoseFocus
        // came earlier.
        if (destroyOnFinish)
            Destroy(gameObject);
    }
}
