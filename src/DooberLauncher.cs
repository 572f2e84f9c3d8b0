using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Launches doobers from this object's position toward a receiver.
/// </summary>
public class DooberLauncher : MonoBehaviour
{
    public IEnumerable<GameObject> LaunchDoobers(DooberMagazineMapping.DooberType type, int count, DooberReceiver receiver)
    {
        DooberManager manager = DooberManagerSingleton.Instance.GetComponent<DooberManager>();
        List<GameObject> launched = new List<GameObject>();
        for (int i = 0; i < count; i++)
        {
            launched.Add(manager.Spawn(type, transform.position, receiver));
        }
        return launched;
    }
}
