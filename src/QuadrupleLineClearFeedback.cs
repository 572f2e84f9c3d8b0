/*
 * Line clear visual whose only difference is the quadruple-clear haptic effect.
 */
using UnityEngine;

public class QuadrupleLineClearFeedback : BaseLineClearFeedback {
	
	protected override string HapticEffectName { get { return "line-clear-quadruple"; } }
}
