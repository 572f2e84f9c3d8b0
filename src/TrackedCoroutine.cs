using UnityEngine;
using System;
using System.Collections;

/// <summary>
/// Runs a coroutine on its own component and destroys the host object when it finishes, is stopped,
/// or the tracked object dies, unless DestroyOnComplete is false.
/// </summary>
public class TrackedCoroutine : MonoBehaviour
{
    public bool DestroyOnComplete = true;
    public delegate IEnumerator Coroutine();
    public WeakReference TrackedObject { get; set; }        // The object that this coroutine depends on. If this object is destroyed, so is the coroutine
    public Coroutine Routine { get; set; }                  // The actual contents of the coroutine
    public Action<TrackedCoroutine> CoroutineStarted { get; set; }       // Leave null for none
    public Action<TrackedCoroutine> CoroutineRemoved { get; set; }       // Leave null for none
    public Action<TrackedCoroutine> CoroutineStopped { get; set; }       // Leave null for none
    public Action<TrackedCoroutine> CoroutineCompleted { get; set; }     // Leave null for none

    public void Run()
    {
        // With no routine nothing starts and no callback fires, so the object is never destroyed
        // by Finish.
        if (Routine == null)
            return;

        // In case you don't set this object (not always needed), don't track it
        if (TrackedObject != null && TrackedObject.IsAlive)
            StartCoroutine(TrackObject());

        // The tracker starts first so both run side by side; whichever ends first stops the other
        // through StopAllCoroutines or Destroy.
        StartCoroutine(WrapCoroutine());
    }

    public void Stop()
    {
        // This also stops the tracker, so CoroutineRemoved cannot fire after CoroutineStopped.
        StopAllCoroutines();

        if (CoroutineStopped != null)
            CoroutineStopped(this);

        Finish();
    }

    private IEnumerator WrapCoroutine()
    {
        if (CoroutineStarted != null)
            CoroutineStarted(this);

        yield return StartCoroutine(Routine());

        if (CoroutineCompleted != null)
            CoroutineCompleted(this);

        Finish();
    }

    private IEnumerator TrackObject()
    {
        do
        {
            yield return 0;
        }
        while (TrackedObject.IsAlive);

        if (CoroutineRemoved != null)
            CoroutineRemoved(this);

        // Stops the wrapped routine too, so CoroutineCompleted never fires once the tracked object
        // is gone.
        StopAllCoroutines();
        Finish();
    }

    private void Finish()
    {
        if (DestroyOnComplete)
            Destroy(gameObject);
    }
}
