/*
 * Moves a level card between expanded, condensed, on-screen and off-screen positions. When the
 * card has a TransformInterpolator, an Animation and the needed clip, it loads the interpolator
 * with the current transform as start and the target as end, then plays the clip; otherwise it
 * jumps straight to the target.
 */
using UnityEngine;

public class LevelCardStateController : MonoBehaviour {


	public AnimationClip expandAnim;
	public AnimationClip contractAnim;

	public float shiftAmount = 7;
	public AnimationClip shiftOffScreenAnim;
	public AnimationClip shiftOnScreenAnim;

	// Move level card to expanded state
	public void MoveToExpanded(TransformSet location) 
	{
		TransformInterpolator interpolator = GetComponent<TransformInterpolator>();
        
		if (interpolator != null && GetComponent<Animation>() != null && expandAnim != null)
		{
            interpolator.SetStartTransform(transform);
            interpolator.SetEndTransform(location);
			GetComponent<Animation>().Play(expandAnim.name);
		}
		else
		{
			location.ApplyTo(transform);
		}
	}

	// Move level card to condensed state
	public void MoveToCondensed(TransformSet location) 
	{
		TransformInterpolator interpolator = GetComponent<TransformInterpolator>();
		if (interpolator != null && GetComponent<Animation>() != null && contractAnim != null)
		{
            interpolator.SetStartTransform(transform);
            interpolator.SetEndTransform(location);
			
			GetComponent<Animation>().Play(contractAnim.name);
		}
		else
		{
			location.ApplyTo(transform);
		}
	}

	public void ShiftOffScreen()
	{
		shiftCard(-shiftAmount, shiftOffScreenAnim);
	}

	public void ShiftOnScreen(float destY)
	{
		shiftCard(destY - transform.position.y, shiftOnScreenAnim);
	}

	/// <summary>
	/// The end pose is the current transform with Y offset by amount. ShiftOffScreen lowers the
	/// card by shiftAmount; ShiftOnScreen uses destY minus the current Y, so from Y 2 to destY 5
	/// the amount is 3.
	/// </summary>
	private void shiftCard(float amount, AnimationClip anim)
	{
		TransformInterpolator interpolator = GetComponent<TransformInterpolator>();
        if (interpolator != null && GetComponent<Animation>() != null && anim != null)
		{
            interpolator.SetStartTransform(transform);
            interpolator.SetEndTransform(transform);

            Vector3 startPos = interpolator.endPosition;
            startPos.y += amount;
            interpolator.endPosition = startPos;

            GetComponent<Animation>().Play(anim.name);
		}
		else
		{
			transform.position = new Vector3(transform.position.x, transform.position.y + amount , transform.position.z);
		}
	}
}
