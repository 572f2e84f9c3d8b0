/*
 * On Awake, instantiates Prefab as a child of Parent, and skips this when no prefab is assigned.
 */
using UnityEngine;

public class SpawnOnAwake : MonoBehaviour {
	public GameObject Prefab;
	public GameObject Parent;

    void Awake() {
        if (Prefab != null) {
            GameObjectUtils.InstantiateChild(Prefab, Parent);
        }
	}
}
