using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Board mask controller.
/// </summary>
public class BoardMaskController : MonoBehaviour
{
	/// <summary>
	/// The transition.
	/// </summary>
	[Serializable]
	public class Transition
	{
		/// <summary>
		/// The curve.
		/// </summary>
		public AnimationCurve Curve;

		/// <summary>
		/// The start alpha.
		/// </summary>
		public float StartAlpha;

		/// <summary>
		/// The end alpha.
		/// </summary>
		public float EndAlpha;

		/// <summary>
		/// The duration.
		/// </summary>
		public float Duration;
	}

	/// <summary>
	/// The mask sprite.
	/// </summary>
	public SpriteRenderer MaskSprite;

	/// <summary>
	/// The fade in behavior.
	/// </summary>
	public Transition FadeInBehavior;

	/// <summary>
	/// The fade out behavior.
	/// </summary>
	public Transition FadeOutBehavior;

	/// <summary>
	/// Fades in.
	/// </summary>
	/// <param name="immediate">If set to <c>true</c> immediate.</param>
	public void FadeIn(ICollection<CardMaskController> cards, bool immediate = false)
	{
		// A new fade cancels any running one, including the endless multiplier update started by
		// FadeOut.
		StopAllCoroutines();

		if (immediate)
		{
			ApplyAlpha(FadeInBehavior.EndAlpha, cards);
		}
		else
		{
			StartCoroutine(DoTransition(FadeInBehavior, cards));
		}
	}

	/// <summary>
	/// Fades out.
	/// </summary>
	/// <param name="immediate">If set to <c>true</c> immediate.</param>
	public void FadeOut(ICollection<CardMaskController> cards, bool immediate = false)
	{
		StopAllCoroutines();

		if (immediate)
		{
			ApplyAlpha(FadeOutBehavior.EndAlpha, cards);
		}
		else
		{
			StartCoroutine(DoTransition(FadeOutBehavior, cards));
			// Runs until the next FadeIn or FadeOut stops it, updating multiplier masks every
			// frame.
			StartCoroutine(UpdateMultipliers(cards));
		}
	}

	private IEnumerator DoTransition(Transition transition, ICollection<CardMaskController> cards)
	{
		float startTime = Time.time;
		// With a Duration of zero or less the loop is skipped and only the final value is applied.
		float endTime = Time.time + transition.Duration;

		while (Time.time < endTime)
		{
			// t runs from 0 up to just under 1; the last step after the loop applies the curve at
			// exactly 1.
			float t = (Time.time - startTime) / transition.Duration;

			ApplyAlpha(Mathf.Lerp(transition.StartAlpha, transition.EndAlpha, transition.Curve.Evaluate(t)), cards);

			yield return 0;
		}

		// The curve's value at 1, not EndAlpha, is the final alpha, so a curve that does not end
		// at 1 never reaches EndAlpha.
		ApplyAlpha(Mathf.Lerp(transition.StartAlpha, transition.EndAlpha, transition.Curve.Evaluate(1)), cards);
	}

	private IEnumerator UpdateMultipliers(ICollection<CardMaskController> cards)
	{
		while (true)
		{
			foreach (var card in cards)
			{
				card.UpdateMulitplierMaskVisibility();
			}

			yield return 0;
		}
	}

	private void ApplyAlpha(float alpha, ICollection<CardMaskController> cards)
	{
		// Color is a struct, so it is changed in a copy and then assigned back.
		Color color = MaskSprite.color;
		color.a = alpha;
		MaskSprite.color = color;

		foreach (var card in cards)
		{
			// Cards get the same alpha as the board mask so they fade together.
			card.ApplyAlpha(alpha);
		}
	}
}
