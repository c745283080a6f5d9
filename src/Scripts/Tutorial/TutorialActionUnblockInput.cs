/*
 * Undoes the input lock set by TutorialActionBlockInput: re-enables the Player component and the
 * BoxCollider on every layer-8 object, then finishes at once.
 */
using UnityEngine;
using System.Collections;

public class TutorialActionUnblockInput : TutorialAction
{
    public override void StartAction(IList parameters)
    {
        Debug.Log("<color=green>TutorialActionUnblockInput Start Action</color>");

        GameObject[] hudGOs = Utils.GetObjectsByLayer(8);
        
        GameObject player = GameObject.FindGameObjectWithTag("Player");
        if (player != null && player.GetComponent<Player>() != null)
        {
            player.GetComponent<Player>().enabled = true;
        }

        // Every such collider is enabled, including any that were already off before the block
        // step.
        for (int i = 0; i < hudGOs.Length; ++i)
        {
            if (hudGOs[i].GetComponent<BoxCollider>() != null)
            {
                hudGOs[i].GetComponent<BoxCollider>().enabled = true;
            }
        }

        OnFinish();
    }
}
