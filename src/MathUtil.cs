/// <summary>
/// Plain math helpers.
/// </summary>
public static class MathUtil
{
	/// <summary>
	/// Unclamped, so eased curves that overshoot 0..1 carry through.
	/// </summary>
	public static float Lerp(float a, float b, float t)
	{
		return a + (b - a) * t;
	}
}
