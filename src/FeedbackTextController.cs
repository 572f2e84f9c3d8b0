/*
 * Sets the text, plays the animation and destroys this object once the animation wait ends;
 * callers can yield on ShowText to wait for all of it.
 */
using UnityEngine;
using System.Collections;

public class FeedbackTextController : MonoBehaviour
{
    public TextMesh textElement;
    public Animation animationOwner;

    public IEnumerator ShowText(string text)
    {
        textElement.text = text;
        animationOwner.Play();

        yield return StartCoroutine(CustomYields.WaitForAnimation(animationOwner));

        Destroy(gameObject);
    }
}
