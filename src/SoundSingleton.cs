/*
 * The first enabled instance becomes Instance, and later ones never replace it. Only that instance
 * clears Instance, when it is disabled.
 */
using UnityEngine;

public class SoundSingleton : MonoBehaviour {
    static SoundSingleton _instance;

    public static SoundSingleton Instance { 
        get { return _instance; }
    }
    
    void OnEnable() {
        if (_instance == null) { 
            _instance = this;
        }
    }
    
    void OnDisable() {
        if (_instance == this) {
            _instance = null;
        }
    }
}
