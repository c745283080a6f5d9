/*
 * Marker tutorial step that only logs and then finishes at once, so TutorialManager moves straight
 * on.
 */
using UnityEngine;
using System.Collections;

public class TutorialActionCheckpoint : TutorialAction
{
    private bool levelLoaded = false;
    private string levelToLoad = string.Empty;

    public override void StartAction(IList parameters)
    {
        Debug.Log("<color=green>TutorialActionCheckpoint Start Action</color>");
        OnFinish();
    }

}
