/*
 * Moves a transform along a circular arc of a set radius between two points while slerping
 * rotation, with an easing curve shaping the progress.
 */
using UnityEngine;

[System.Serializable]
public class CircularInterpolation : Interpolation
{
	public float Radius;
	public AnimationCurve Ease;
	public bool Clockwise
	{
		get;
		set;
	}
	
	public CircularInterpolation()
	{
		Clockwise = true;
	}

	public override Interpolation Clone(Interpolation target = null)
	{
		CircularInterpolation interpolation = target as CircularInterpolation;

		if(interpolation == null)
		{
			interpolation = new CircularInterpolation();
		}

		interpolation.Radius = Radius;
		interpolation.Ease = Ease;
		interpolation.Clockwise = Clockwise;

		return base.Clone(interpolation);
	}

	protected override TransformSet Interpolate(TransformSet start, TransformSet end, float t)
	{
		if(Radius == 0)
		{
			return end;
		}

		t = Ease.Evaluate(t);

		TransformSet ret = new TransformSet();
		ret.rotation = Quaternion.Slerp(start.rotation, end.rotation, t);

		Vector3 midpoint = Vector3.Lerp(start.position, end.position, 0.5f);
		Vector3 toMid = midpoint - start.position;

		float a = toMid.sqrMagnitude;
		float b = Radius * Radius;
		// Distance from the chord's midpoint to the circle's centre, by Pythagoras: start and end
		// 6 apart with Radius 5 give a = 9, b = 25, height = 4.
		float height = Mathf.Sqrt(b - a);

		Vector3 axis = Clockwise ? Vector3.back : Vector3.forward;
		// The centre sits off the chord's midpoint, perpendicular to it; Clockwise flips the
		// cross-product axis and so the side the centre lies on.
		Vector3 offset = midpoint + height * Vector3.Cross(axis, toMid).normalized;

		ret.position = offset + Vector3.Slerp(start.position - offset, end.position - offset, t);

		return ret;
	}
}
