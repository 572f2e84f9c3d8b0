/*
 * A panel with closed and open heights and an index. Setting IsActive to a different value calls
 * OnActiveChanged, which by default enables or disables the object's colliders; assigning the same
 * value does nothing.
 */
using UnityEngine;

public class CardSelectorPanel : MonoBehaviour
{
	public float ClosedY;
	public float OpenY;

	private bool __isActive;
	public bool IsActive {
		get {
			return __isActive;
		}
		set {
			bool wasActive = __isActive;
			__isActive = value;
			if (value != wasActive)
			{
				OnActiveChanged(value);
			}
		}
	}

	private int __panelIndex;
	public int PanelIndex {
		get {
			return __panelIndex;
		}
		set {
			__panelIndex = value;
		}
	}

	protected virtual void OnActiveChanged(bool active)
	{
		GameObjectUtils.SetCollidersEnabled(gameObject, active);
	}
}
