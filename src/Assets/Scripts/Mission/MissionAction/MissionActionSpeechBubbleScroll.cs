/*
 * Same flow as the plain speech bubble, but the prefab is initialised through
 * ActionSpeechBubleScroll. Set reads the object key, message, button text, permanent flag and an
 * optional audio URL. StartAction instantiates the prefab and passes this action's object along
 * with those values.
 */
using UnityEngine;
using System.Collections;

public class MissionActionSpeechBubbleScroll : MissionAction {
    
    private GameObject speechPrefab;

    private GameObject attachGO;
    private Vector3 toPosition;
    private string buttonText;
    private string messageText;
    private string audioURL;
    private bool permanent;
    
    private PolygonCollider2D col;
    private bool finish;

    public MissionActionSpeechBubbleScroll() {
    }

    public void Set(IList data, GameObject speechPrefab) {
        attachGO = missionScene.interactiveObjects[(string)data[0]];
        messageText = (string)data[1];
        buttonText = (string)data[2];
        permanent = (bool)data[3];
        // With only four entries the audio URL stays null, which counts as having no audio.
        if (data.Count > 4){
            audioURL = (string)data[4];
        }

        this.speechPrefab = speechPrefab;
    }
    public void StartAction() {
        GameObject speech = (GameObject)Instantiate(speechPrefab);
        speech.GetComponent<ActionSpeechBubleScroll>().Init(gameObject, attachGO, messageText, buttonText, permanent, audioURL, null);
        
        //If speech is permanent and has no audio to play, ends the action directly;
        if(permanent){
            if(audioURL == null || audioURL == string.Empty){
                finish = true;
            }
        }
    }

    void Update(){
        // The flag is cleared before OnFinish is called, so the action finishes once. That happens
        // on a frame after StartAction, not inside it.
        if(finish){
            finish = false;
            OnFinish();
        }
    }
}
