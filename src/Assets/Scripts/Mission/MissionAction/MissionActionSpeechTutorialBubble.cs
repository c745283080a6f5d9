/*
 * Shows a tutorial speech bubble beside a mission object. Set reads the object key, message and
 * button text. StartAction instantiates the prefab and initialises its ActionSpeechTutorialBuble
 * with this action's object and those texts. This class itself never calls OnFinish.
 */
using UnityEngine;
using System.Collections;

public class MissionActionSpeechTutorialBubble : MissionAction {
    
    private GameObject speechPrefab;

    private GameObject attachGO;
    private Vector3 toPosition;
    private PolygonCollider2D col;
    
    private string messageText;
    private string buttonText;
    
    public MissionActionSpeechTutorialBubble() {
    }

    public void Set(IList data, GameObject speechPrefab) {
        attachGO = missionScene.interactiveObjects[(string)data[0]];
        messageText = (string)data[1];
        buttonText = (string)data[2];
        
        this.speechPrefab = speechPrefab;
    }
    public void StartAction() {
        GameObject speech = (GameObject)Instantiate(speechPrefab);
        speech.GetComponent<ActionSpeechTutorialBuble>().Init(gameObject, attachGO, messageText, buttonText);
    }

}
