using UnityEngine;

/// <summary>
/// Scene-wide host of the DooberManager; the first enabled one is Instance.
/// </summary>
[RequireComponent(typeof(DooberManager))]
public class DooberManagerSingleton : MonoBehaviour
{
    static DooberManagerSingleton _instance;

    public static DooberManagerSingleton Instance
    {
        get { return _instance; }
    }

    void OnEnable()
    {
        if (_instance == null)
        {
            _instance = this;
        }
    }

    void OnDisable()
    {
        if (_instance == this)
        {
            _instance = null;
        }
    }
}
