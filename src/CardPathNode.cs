/*
 * Returns a clone of the arc from the previous node with Clockwise forced to false, for moving
 * back along it.
 */
using UnityEngine;

public class CardPathNode : MonoBehaviour
{
	public CircularInterpolation FromPrevious;

	public Interpolation GetToPreviousInterpolation()
	{
		var interp = FromPrevious.Clone() as CircularInterpolation;
		interp.Clockwise = false;
		return interp;
	}
}
