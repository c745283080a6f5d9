/*
 * Waits, without loading anything, until the scene named in parameters[0] is loaded, and keeps
 * this object alive across loads. OnLevelWasLoaded flags a match. LateUpdate then schedules
 * OnFinish half a second later; in the House scene it first waits for SceneManager to return a
 * non-empty walkable grid.
 */
using UnityEngine;
using System.Collections;

public class TutorialActionWaitForScene : TutorialAction
{

    private bool levelLoaded = false;
    private string levelToLoad = string.Empty;

    public override void StartAction(IList parameters)
    {
        Debug.Log("<color=green>TutorialWaitForScene Start Action</color>");
        levelToLoad = (string)(parameters[0]);
        
        // A missing name finishes the step at once so the tutorial is not stuck.
        if (string.IsNullOrEmpty(levelToLoad))
        {
            Debug.LogError("SceneName not found on TutorialWaitForScene action!");
            OnFinish();
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    void OnLevelWasLoaded()
    {
        // Loads of other scenes are ignored, so the wait continues across them.
        if (Application.loadedLevelName == levelToLoad)
        {
            levelLoaded = true;
        }
    }
    
    void LateUpdate()
    {
        if (!levelLoaded) return;

        if (Application.loadedLevelName == "House")
        {
            bool[,] walkableLayer = SceneManager.Instance.GetWalkableTiles();

            if (walkableLayer != null && walkableLayer.Length > 0)
            {
                Invoke("OnFinish", 0.5f);
                // Cleared so OnFinish is queued once; in House the grid check repeats every frame
                // until tiles exist.
                levelLoaded = false;
            }
        }
        else
        {

            Invoke("OnFinish", 0.5f);
            levelLoaded = false;
        }
    }
}
