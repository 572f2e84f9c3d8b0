/*
 * Toggles two object groups in opposition: Show activates ShowObjects and deactivates HideObjects,
 * and Hide does the reverse.
 */
using UnityEngine;

public class ShowHideActiveController : MonoBehaviour {
    public GameObject[] ShowObjects;
    public GameObject[] HideObjects;

    public void Show()
    {
        SetActiveState(true);
    }

    public void Hide()
    {
        SetActiveState(false);
    }

    private void SetActiveState(bool show)
    {
        foreach(GameObject go in ShowObjects)
        {
            go.SetActive(show);
        }

        // An object listed in both arrays ends in the HideObjects state, because this loop runs
        // last.
        foreach(GameObject go in HideObjects)
        {
            go.SetActive(!show);
        }
    }
}
