/*
 * Base for timed transform interpolations: Evaluate turns elapsed seconds into a 0 to 1 progress
 * and subclasses map that to a TransformSet; a negative TimeScale plays it backwards.
 */
using UnityEngine;
using System;

[System.Serializable]
public abstract class Interpolation
{
	public float DurationSeconds;

	public float TimeScale
	{
		get;
		set;
	}

	public Interpolation()
	{
		TimeScale = 1;
	}

	public float TotalTime
	{
		get
		{
			return System.Math.Abs(DurationSeconds * TimeScale);
		}
	}

	public TransformSet Evaluate(TransformSet start, TransformSet end, float seconds)
	{
		seconds *= TimeScale;
		
		// Reversed time wraps into the duration: DurationSeconds 2, TimeScale -1 and 0.5 seconds
		// give -0.5, then 1.5, so t = 0.75.
		while( seconds < 0 )
		{
			seconds += DurationSeconds;
		}
		
		return Interpolate(start, end, Mathf.Clamp01(seconds / DurationSeconds));
	}

	protected abstract TransformSet Interpolate(TransformSet start, TransformSet end, float t);

	public virtual Interpolation Clone(Interpolation target = null)
	{
		if(target != null)
		{
			target.DurationSeconds = DurationSeconds;
			target.TimeScale = TimeScale;
		}

		return target;
	}

	public Interpolation GenerateReverse()
	{
		Interpolation r = Clone();
		r.TimeScale *= -1;
		return r;
	}
}
