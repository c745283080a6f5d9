/*
 * Spawns a MissionSpeechBubble prefab attached to the object tagged parameters[0]. Its message and
 * button text come from token-parsed parameters 1 and 2, with a permanent flag at parameters[3]
 * and an optional audio URL at parameters[4]. This GameObject is passed to ActionSpeechBuble.Init
 * together with these values.
 */
using UnityEngine;
using System.Collections;

public class TutorialActionSpeechBubble : TutorialAction
{
    private GameObject speechPrefab;
    private GameObject attachGO;

    private string buttonText;
    private string messageText;
    private string audioURL;

    private bool permanent;

    public override void StartAction(IList parameters)
    {
        attachGO = GameObject.FindGameObjectWithTag((string)(parameters[0]));

        messageText = Utils.ParseTokenizedText((string)parameters[1]);
        buttonText = Utils.ParseTokenizedText((string)parameters[2]);

        permanent = (bool)parameters[3];
        // Without a fifth parameter audioURL keeps its previous value, which is null on first use.
        if(parameters.Count > 4)
        {
            audioURL = (string)parameters[4];
        }

        speechPrefab = Resources.Load<GameObject>("Prefabs/Tutorial/MissionSpeechBubble");

        GameObject go = GameObject.Instantiate(speechPrefab) as GameObject;
        go.GetComponent<ActionSpeechBuble>().Init(gameObject, attachGO, messageText, buttonText, permanent, audioURL, null);

        // This step calls OnFinish itself only for a permanent bubble without audio; in every
        // other case it returns without finishing.
        if(permanent)
        {
            if(string.IsNullOrEmpty(audioURL))
            {
                OnFinish();
            }
        }
    }
}
