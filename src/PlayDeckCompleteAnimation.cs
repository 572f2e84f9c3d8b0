/*
 * Plays the deck-complete clip on this object's Animation component and yields until it finishes;
 * without the component or a clip, the coroutine ends at once.
 */
using System.Collections;
using UnityEngine;

public class PlayDeckCompleteAnimation : MonoBehaviour
{
  public AnimationClip DeckCompleteAnimation;


  public IEnumerator PlayDeckComplete()
  {
    if (GetComponent<Animation>() != null && DeckCompleteAnimation != null)
    {
      GetComponent<Animation>().Play(DeckCompleteAnimation.name);
      yield return StartCoroutine(CustomYields.WaitForAnimation(GetComponent<Animation>(), DeckCompleteAnimation.name));
    }
  }
}
