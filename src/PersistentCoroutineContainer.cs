/*
 * Instance creates the hosting object on demand, and Container finds or adds its
 * CoroutineContainer once and caches it. Awake and OnDestroy keep the static reference on a live
 * host, so callers always reach one.
 */
using UnityEngine;

/// <summary>
/// Long-lived coroutine host, so coroutines outlive the feedback objects that start them. Made on
/// first use when the scene has none.
/// </summary>
public class PersistentCoroutineContainer : MonoBehaviour
{
    static PersistentCoroutineContainer _instance;

    private CoroutineContainer container;

    public static PersistentCoroutineContainer Instance
    {
        get
        {
            // Unity's == also reports a destroyed object as null, so a fresh host is created after
            // the old one is destroyed.
            if (_instance == null)
            {
                _instance = new GameObject("PersistentCoroutineContainer").AddComponent<PersistentCoroutineContainer>();
            }
            return _instance;
        }
    }

    public CoroutineContainer Container
    {
        get
        {
            if (container == null)
            {
                container = GetComponent<CoroutineContainer>();
                if (container == null)
                {
                    container = gameObject.AddComponent<CoroutineContainer>();
                }
            }
            return container;
        }
    }

    void Awake()
    {
        // A host placed in the scene claims the slot only if none exists yet; a later one leaves
        // the first in place.
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void OnDestroy()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
