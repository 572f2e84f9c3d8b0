/*
 * Starts or finishes a pulse animation on this object's Animation component through a write-only
 * property.
 */
using UnityEngine;
using ZenteNix.Unity.Animation;

public class DailyQuestsNavButtonState : MonoBehaviour
{
	[SerializeField] private AnimationClip _pulseClip;

	public bool Pulsing {
		set {
			if ( value )
			{
				GetComponent<Animation>().PlayClip(_pulseClip);
			}
			else
			{
				GetComponent<Animation>().FinishCurrent();;
			}
		}
	}
}
