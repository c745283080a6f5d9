/*
 * Limits input to one named UI object until it is used. StartAction finds the object and either
 * points its UIButtonMessage at this component's OnClick or adds an OnFinish callback to its
 * UIButton or UIToggle. It also disables the Player component and every layer-8 BoxCollider except
 * the target's; TutorialActionUnblockInput turns them back on. OnClick puts back the saved message
 * target and function, optionally forwards the original call, and finishes the step.
 */
using UnityEngine;
using System.Collections;

public class TutorialActionBlockInput : TutorialAction
{
    private GameObject clickableObject;
    private GameObject player;

    private GameObject originalTarget;
    private GameObject[] hudGOs;

    private UIButtonMessage buttonMessage;
    private string originalFunction;

    private bool disableFunction = false;

    public override void StartAction(IList parameters)
    {
        Debug.Log("<color=green>TutorialActionBlockInput Start Action</color>");
        // parameters[0] is a path such as "Root/Child/Button"; parameters[1], if present, is a
        // bool that stops the original click from being forwarded.
        string clickableObjectName = (string)(parameters[0]);
        if (parameters.Count > 1)
        {
            disableFunction = (bool)(parameters[1]);
        }
        

        string[] tokens = clickableObjectName.Split('/');

        GameObject[] allObjects = GameObject.FindObjectsOfType<GameObject>();
        for (int i = 0; i < allObjects.Length; ++i)
        {
            // The first object whose name contains the first path segment, as a substring, becomes
            // the base object. FindObjectsOfType only returns active objects.
            if (allObjects[i].name.Contains(tokens[0]))
            {
                clickableObject = allObjects[i];
                break;
            }
        }

        if (clickableObject == null)
        {
            Debug.LogError("Object with name " + clickableObjectName + " not found!");
            // With no match, OnClick runs half a second later; buttonMessage is still null there,
            // so it only finishes the step.
            Invoke("OnClick", 0.5f);
            return;
        }

        if (tokens.Length > 1)
        {
            string fullName = string.Empty;
            // Joins segments 1 to n back with '/', e.g. "A/B/C" gives "B/C" for Transform.Find.
            for (int i = 1; i < tokens.Length; ++i)
            {
                fullName += tokens[i];
                if (i < tokens.Length - 1)
                {
                    fullName += "/";
                }
            }

            Transform child = clickableObject.transform.Find(fullName);
            clickableObject = (child != null) ? child.gameObject : null;
            if (clickableObject == null)
            {
                Debug.LogError("Object with name " + clickableObjectName + " not found!");
                Invoke("OnClick", 1.0f);
                return;
            }

        }

        buttonMessage = clickableObject.GetComponentInChildren<UIButtonMessage>();
        // A UIButtonMessage takes priority. Its target and functionName are saved so OnClick can
        // put them back, then redirected so the click reaches this step first.
        if (buttonMessage != null)
        {
            originalFunction = buttonMessage.functionName;
            originalTarget = buttonMessage.target;

            buttonMessage.target = gameObject;
            buttonMessage.functionName = "OnClick";
        }
        else 
        {
            UIButton button = clickableObject.GetComponentInChildren<UIButton>();
            if (button != null)
            {
				// The button's own handlers stay in place; the added delegate only finishes the
				// step.
				EventDelegate.Add(button.onClick, () => { OnFinish(); } );
            }
            else
            {
                UIToggle toggle = clickableObject.GetComponentInChildren<UIToggle>();
                if (toggle != null)
                {
                    EventDelegate.Add(toggle.onChange, () => {  OnFinish(); } );
                }
                else
                {
                    Debug.LogError("Neither buttonmessage nor button nor Toggle components where found on TutorialActionBlockInput ");
                    // With no clickable component the step finishes at once, yet the input
                    // blocking below still runs.
                    OnFinish();
                }
            }

        }

        hudGOs = Utils.GetObjectsByLayer(8);

        player = GameObject.FindGameObjectWithTag("Player");
        if (player != null && player.GetComponent<Player>() != null)
        {
            player.GetComponent<Player>().enabled = false;
        }

        BoxCollider button_bc = clickableObject.GetComponentInChildren<BoxCollider>();
        for (int i = 0; i < hudGOs.Length; ++i)
        {
            if (hudGOs[i].GetComponent<BoxCollider>() != null)
            {
                // Only the layer-8 object that owns the first BoxCollider under the target keeps
                // its collider; if the target has none, every layer-8 collider is disabled.
                hudGOs[i].GetComponent<BoxCollider>().enabled = (hudGOs[i] == ((button_bc != null) ? button_bc.gameObject : null));
            }
        }
    }

    /// <summary>
    /// Reached through the redirected UIButtonMessage or the delayed Invoke calls. The original
    /// target and function are put back before forwarding, so later clicks go straight to the
    /// original receiver.
    /// </summary>
    void OnClick()
    {
        if (buttonMessage != null)
        {
            buttonMessage.functionName = originalFunction;
            buttonMessage.target = originalTarget;
            if (!disableFunction)
            {
                originalTarget.SendMessage(originalFunction);
            }
        }
        OnFinish();
    }
}
