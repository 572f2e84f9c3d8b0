/*
 * Loads the listed scenes additively, one after another in array order. Each next load waits for
 * OnSceneRootLoaded. After the last one, completion is reported a frame later through
 * AreAllScenesLoaded and AllSceneseLoaded.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class AdditiveSceneLoader : MonoBehaviour
{
    public string[] scenes;
    public System.Action AllSceneseLoaded { get; set; }
    public bool AreAllScenesLoaded { get; private set; }

    private Queue<string> loadQueue;

    public void LoadScenes()
    {
        AreAllScenesLoaded = false;
        loadQueue = new Queue<string>(scenes);
        LoadNext();
    }

    private void LoadNext()
    {
        SceneManager.LoadScene(loadQueue.Dequeue(), LoadSceneMode.Additive);
    }

    private void OnSceneRootLoaded(GameObject scene)
    {
        // Calls before LoadScenes has built the queue are ignored.
        if (loadQueue == null)
        {
            return;
        }

        if (loadQueue.Count == 0)
        {
            StartCoroutine(ReportComplete());
        }
        else
        {
            LoadNext();
        }
    }

    private IEnumerator ReportComplete()
    {
        // Waits one frame before reporting completion.
        yield return 0;
        AreAllScenesLoaded = true;

        if (AllSceneseLoaded != null)
        {
            AllSceneseLoaded();
        }
    }

}
