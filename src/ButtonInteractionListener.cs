/*
 * Animates a button's press feedback in response to the OnButtonDown, OnButtonUp and
 * OnButtonClicked messages that Button sends. Each handler sets the start and end scale on a
 * sibling TransformInterpolator, plays an animation clip and resizes the box collider. Start
 * caches the original and shrunk scales once, and any later enable or disable resets the scale to
 * the original.
 */
using UnityEngine;

public class ButtonInteractionListener : MonoBehaviour 
{
	public AnimationClip downAnimation;
	public AnimationClip upAnimation;
	public AnimationClip clickAnimation;
	public float shrinkFactor;
	
	private Vector3 shrinkScale;
	private Vector3 origScale;
	private BoxCollider2D boxCollider;
	private Vector2 growColliderScale;
	private Vector2 origColliderScale;
	
	private bool initialized = false;
	
	private void Start () 
	{
		// A zero scale is swapped for one while the scales are read and then put back, so
		// shrinkScale and origScale are not computed from zero.
		bool didEnable = transform.localScale.x == 0 && transform.localScale.y == 0; //indicates we might auto animate in (and we should clear out the scale)
		if (didEnable)
		{
			transform.localScale = Vector3.one; //in order to get our values we need to set the scale to a realistic value
		}
		
		origScale = transform.localScale;
		Vector3 archScale = transform.localScale;
		archScale.x *= shrinkFactor;
		archScale.y *= shrinkFactor;
		shrinkScale = archScale;
		
		boxCollider = GetComponent<Collider2D>() as BoxCollider2D;
		if (boxCollider != null)
		{
			origColliderScale = boxCollider.size;
			// Growing by 1/shrinkFactor keeps the hit area fixed while the button is shrunk: with
			// factor 0.8 and size (2, 1), the collider becomes (2.5, 1.25), which at scale 0.8
			// covers the same (2, 1).
			growColliderScale = origColliderScale / shrinkFactor;
		}
		
		if (didEnable) 
		{
			transform.localScale = Vector3.zero;
		}
		
		initialized = true;
	}
	
	private void OnEnable()
	{
		// The flag keeps these resets from running before Start has filled origScale.
		if(initialized)
		{
			RestoreOriginalScale();
		}
	}
	
	private void OnDisable()
	{
		if(initialized)
		{
			RestoreOriginalScale();
		}
	}
	
	private void RestoreOriginalScale()
	{
		transform.localScale = origScale;
		setInterpolatorScale(origScale, origScale);
		SetColliderScale(origColliderScale);
	}
	
	private void setInterpolatorScale(Vector3 startScale, Vector3 endScale)
	{
		TransformInterpolator ti = GetComponent<TransformInterpolator>();
		ti.startScale = startScale;
		ti.endScale = endScale;
	}
	
	private void SetColliderScale(Vector2 newSize)
	{
		if(boxCollider != null)
		{
			boxCollider.size = newSize;
		}
	}
	
	private void OnButtonDown()
	{
		if(downAnimation != null)
		{
			SetColliderScale(growColliderScale);
			// Interpolating from the current scale lets a press start cleanly mid-animation.
			setInterpolatorScale(this.transform.localScale, shrinkScale);
			GetComponent<Animation>().clip = downAnimation;
			GetComponent<Animation>().Play();
		}
	}
	
	private void OnButtonClicked()
	{
		if(clickAnimation != null)
		{
			SetColliderScale(origColliderScale);
			setInterpolatorScale(shrinkScale, origScale);
			GetComponent<Animation>().clip = clickAnimation;
			GetComponent<Animation>().Play();
		}
	}
	
	private void OnButtonUp()
	{
		if(upAnimation != null)
		{
			SetColliderScale(origColliderScale);
			setInterpolatorScale(this.transform.localScale, origScale);
			GetComponent<Animation>().clip = upAnimation;
			GetComponent<Animation>().Play();
		}
	}
	
}
