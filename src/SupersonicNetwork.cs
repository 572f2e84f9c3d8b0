/*
 * Base component for networks that SupersonicInitializer initializes before starting the
 * Supersonic agent.
 */
using UnityEngine;

public abstract class SupersonicNetwork : MonoBehaviour
{
	public abstract void Initialize();
}
