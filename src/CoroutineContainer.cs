/*
 * Creates one child GameObject under this container for each routine and attaches a
 * TrackedCoroutine that holds the routine and an optional tracked object. The container listens to
 * that component's removed, stopped and completed events, and any of them destroys the
 * TrackedCoroutine component.
 */
using UnityEngine;

public class CoroutineContainer : MonoBehaviour
{
	public string childObjectName = "TrackedCoroutine";

	public TrackedCoroutine CreateTrackedCoroutine(TrackedCoroutine.Coroutine routine, object trackingObject = null)
	{
		var gameObject = new GameObject(childObjectName);
		gameObject.transform.parent = transform;

		var trackedCoroutine = gameObject.AddComponent<TrackedCoroutine>();
		if (trackingObject != null)
		{
			// Only a weak reference is kept, so the coroutine does not keep the tracking object
			// alive.
			trackedCoroutine.TrackedObject = new System.WeakReference(trackingObject);
		}
		trackedCoroutine.Routine = routine;

		trackedCoroutine.CoroutineRemoved += OnCoroutineFinished;
		trackedCoroutine.CoroutineStopped += OnCoroutineFinished;
		trackedCoroutine.CoroutineCompleted += OnCoroutineFinished; 
		
		return trackedCoroutine;
	}

	void OnCoroutineFinished(TrackedCoroutine instance)
	{
		Destroy(instance);
	}
}
