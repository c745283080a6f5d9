/*
 * Loads the scene named in parameters[0], or finishes at once if that scene is already loaded.
 * After a load, LateUpdate schedules OnFinish half a second later. In the House scene it also
 * waits until SceneManager returns a non-empty walkable tile grid.
 */
using UnityEngine;
using System.Collections;

public class TutorialActionLoadScene : TutorialAction
{
    private bool levelLoaded = false;

    public override void StartAction(IList parameters)
    {
        Debug.Log("<color=green>TutorialActionLoadScene Start Action</color>");
        string levelToLoad = (string)(parameters[0]);

        // An empty name returns without OnFinish, so the tutorial stays at this step.
        if (string.IsNullOrEmpty(levelToLoad)) return;

        if (levelToLoad != Application.loadedLevelName)
        {
            // Keeps this component alive so OnLevelWasLoaded and LateUpdate run in the new scene.
            DontDestroyOnLoad(gameObject);
            Application.LoadLevel(levelToLoad);
        }
        else
        {
            OnFinish();
        }
    }

    void OnLevelWasLoaded()
    {
        levelLoaded = true;
    }

    void LateUpdate()
    {
        if (Application.loadedLevelName == "House")
        {
            bool[,] walkableLayer = SceneManager.Instance.GetWalkableTiles();

            if (levelLoaded && walkableLayer != null && walkableLayer.Length > 0)
            {
                Invoke("OnFinish", 0.5f);
            }
        }
        else
        {
            if (levelLoaded)
            {
                Invoke("OnFinish", 0.5f);
            }
        }
    }
}
