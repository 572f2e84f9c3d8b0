using UnityEngine;

/// <summary>
/// A round state authored in the inspector, such as the tutorial's first board (FTUE.FirstPlayState).
/// </summary>
public class PresetGameState : MonoBehaviour
{
    public GameState State;

    /// <summary>
    /// A deep copy, so playing the round never changes the preset.
    /// </summary>
    public GameState GetClone()
    {
        return State.Clone();
    }
}
