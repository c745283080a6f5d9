/*
 * Shows a permanent bubble above a scene object whose only action is to play a cached or
 * downloaded voice clip. Init tags the bubble "permanentbubbles", grows it from zero scale over
 * 0.2 seconds and plays the clip at once. While a clip loads or plays, the bubble is greyed and
 * its collider is disabled so it cannot be pressed again. Update counts down the clip length and
 * then restores the bubble.
 */
using UnityEngine;


/// <summary>
/// ActionListenBuble
/// Creates a permanent bubble just with the audio option to start audio.
/// </summary>
public class ActionListenBuble : MonoBehaviour
{
    private GameObject listener;
    private string audio_name;
    private float clipDuration;
    private bool isPlaying;

    public void Init(GameObject listener, GameObject obj, string audio_name)
    {
        this.listener = listener;
        this.audio_name = audio_name;
        gameObject.GetComponent<AttachPanelToObject>().Init(obj.transform, AttachPanelToObject.AnchorPointOptions.top, new Vector3(0f, 0.14f, 0f));
        GameObject panelInteraction = GameObject.Find("Panel");
        this.transform.parent = panelInteraction.transform;
        this.transform.localScale = Vector3.zero;
        gameObject.tag = "permanentbubbles";
        NGUITools.SetActive(gameObject, true);
        TweenScale.Begin(gameObject, 0.2f, Vector3.one);
        PlayAudio();
    }

    public void PressListenButton()
    {
        PlayAudio();
    }

    private void PlayAudio()
    {
        GetComponent<UISprite>().color = new Color32(100, 100, 100, 255);
        GetComponent<BoxCollider>().enabled = false;
        // The result arrives through the callback; if no clip came back, the colour and collider
        // are restored right there instead of waiting for Update.
        FileCacher.LoadFromCacheOrDownload(audio_name, 1, FileCacher.CachingType.AUDIO, null, delegate(WWW www, string filepath)
        {
            if (www == null || www.audioClip == null)
            {
                Debug.Log("No hay audio");
                GetComponent<UISprite>().color = Color.white;
                GetComponent<BoxCollider>().enabled = true;
                isPlaying = false;
            }
            else
            {
                AudioClip clip = www.GetAudioClip(false, true);
                // Update subtracts frame time from this, so for a 3-second clip the bubble becomes
                // pressable on the first frame after about 3 seconds.
                clipDuration = clip.length;
                isPlaying = true;
                AudioManager.Instance.PlayVoice(clip);
                Debug.Log("Si hay audio");
                AudioClip voiceClip = www.GetAudioClip(false, true);
                AudioManager.Instance.PlayVoice(voiceClip);
            }
        });

    }

    void Update()
    {
        if (isPlaying)
        {
            clipDuration -= Time.deltaTime;
            if (clipDuration <= 0)
            {
                isPlaying = false;
                GetComponent<UISprite>().color = Color.white;
                GetComponent<BoxCollider>().enabled = true;
            }
        }
    }
}
