using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Launches doobers from this object's position toward a receiver.
/// </summary>
public class DooberLauncher : MonoBehaviour
{
    public IEnumerable<GameObject> LaunchDoobers(DooberMagazineMapping.DooberType type, int count, DooberReceiver receiver)
    {
        return DooberManagerSingleton.Instance.GetComponent<DooberManager>().Spawn(type, count, transform.position, receiver);
    }
}
