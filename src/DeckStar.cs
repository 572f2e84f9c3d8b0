/*
 * Shows a star as either completed or incomplete by toggling two child objects, and forces the
 * incomplete look in Awake.
 */
using UnityEngine;
using System.Collections;

public class DeckStar : MonoBehaviour
{
    public bool CompletedState 
    {
        set
        {
            completedState.SetActive(value);
            incompleteState.SetActive(!value);
        }
    }
    
    public GameObject completedState;
    public GameObject incompleteState;
    
    public AnimationClip CompleteAnimation;
    public float PostAnimationHangTime = 0.3f;

    void Awake ()
    {
        CompletedState = false;
    }

    /// <summary>
    /// Waits for the clip and then PostAnimationHangTime; yields nothing when the Animation
    /// component or clip is missing.
    /// </summary>
    public IEnumerator PlayCompleteAnimation()
    {
        if ( gameObject.GetComponent<Animation>() != null && CompleteAnimation != null)
        {
            gameObject.GetComponent<Animation>().Play(CompleteAnimation.name);
            yield return StartCoroutine(CustomYields.WaitForAnimation(this.GetComponent<Animation>(), CompleteAnimation.name));
            yield return new WaitForSeconds(PostAnimationHangTime);
        }
    }
}
