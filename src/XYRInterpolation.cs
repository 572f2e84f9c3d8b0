/*
 * Interpolation in which x, y and rotation each follow their own progress curve, so they can move
 * at different rates while z is left as in start.
 */
using UnityEngine;

[System.Serializable]
public class XYRInterpolation : Interpolation
{
	public AnimationCurve XInterpolation;
	public AnimationCurve YInterpolation;
	public AnimationCurve RotationInterpolation;

	public XYRInterpolation()
	{
	}

	public override Interpolation Clone(Interpolation target = null)
	{
		XYRInterpolation interpolation = target as XYRInterpolation;

		if(interpolation == null)
		{
			interpolation = new XYRInterpolation();
		}

		interpolation.XInterpolation = XInterpolation;
		interpolation.YInterpolation = YInterpolation;
		interpolation.RotationInterpolation = RotationInterpolation;

		return base.Clone(interpolation);
	}

	protected override TransformSet Interpolate(TransformSet start, TransformSet end, float t)
	{
		float xT = XInterpolation.Evaluate(t);
		float yT = YInterpolation.Evaluate(t);
		float rT = RotationInterpolation.Evaluate(t);
		
		TransformSet interpolated = new TransformSet(start);
		// Each axis uses its own curve's value as the blend factor; z comes from the copy of
		// start, so end.position.z is ignored.
		interpolated.position = new Vector3(MathUtil.Lerp(start.position.x, end.position.x, xT), MathUtil.Lerp(start.position.y, end.position.y, yT), interpolated.position.z);
		interpolated.rotation = Quaternion.Slerp(start.rotation, end.rotation, rT);
		
		return interpolated;
	}
}
