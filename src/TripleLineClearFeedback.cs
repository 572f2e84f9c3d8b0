using UnityEngine;

/// <summary>
/// Line clear visual whose only difference is the triple-clear haptic effect.
/// </summary>
public class TripleLineClearFeedback : BaseLineClearFeedback {
	
	protected override string HapticEffectName { get { return "line-clear-triple"; } }
}
