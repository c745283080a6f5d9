/*
 * Base for tutorial steps: subclasses override StartAction, then call OnFinish so TutorialManager
 * advances.
 */
using UnityEngine;
using System;
using System.Collections;

public class TutorialAction : MonoBehaviour {
    public virtual void StartAction(IList parameters)
    {
        Debug.Log("<color=green>Generic Start Action</color>");
    }

    public void OnFinish()
    {
        Singleton<TutorialManager>.Instance.NextAction();
    }
}
