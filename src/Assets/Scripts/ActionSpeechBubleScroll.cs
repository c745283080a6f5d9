/*
 * Shows a speech bubble that keeps the label's own size and fits the label's BoxCollider to it,
 * rather than clamping widths. Init parses the message, resizes the collider and moves its centre
 * down, then either shows next or hides it and starts PlayAudio. The clip plays through
 * AudioManager.PlaySound. Update waits for the clip length, then re-enables the audio button,
 * shows next for non-permanent bubbles and notifies a permanent bubble's listener once.
 * Non-permanent bubbles finish through PressButton, which notifies and destroys them.
 */
using UnityEngine;

/// <summary>
/// ActionSpeechBubleScroll
/// Creates a bubble with a message and, optionally, an audio file. 
/// </summary>
public class ActionSpeechBubleScroll : MonoBehaviour
{
    public UILabel messageText;
    public UILabel buttonText;
    public GameObject buttonNext;
    public GameObject AudioButton;
    public AudioSource audioSource;
    public UISprite bubble;

    private GameObject listener;
    private Vector3 toPosition;
    private float lastZoom;
    private Vector3 lastPan;

    private bool permanent;
    private bool readyToStart;

    private bool IsAudioBubble;
    private AudioClip audioClip;
    private string audiourl;
    private bool finished;
    private float waitingPause = 1f;

    public void Init(GameObject listener, GameObject obj, string messageText, string buttonText, bool permanent, string audiourl = null, AudioSource Asource = null)
    {
        // A null url hides the audio button; an empty string leaves it shown but skips playback.
        if (audiourl == null)
        {
            AudioButton.SetActive(false);
        }

        // Fits the collider before the text is set; it is fitted again below because the new text
        // may change the label's size.
        this.messageText.GetComponent<BoxCollider>().size = new Vector3(this.messageText.width, this.messageText.height, 0.0f);
        this.audioSource = Asource;
        this.listener = listener;
        // Stored unparsed here; PlayAudio parses it before loading.
        this.audiourl = audiourl;
        gameObject.GetComponent<AttachPanelToObject>().Init(obj.transform, AttachPanelToObject.AnchorPointOptions.top, new Vector3(0f, 0.14f, 0f));

        GameObject panelInteraction = GameObject.Find("Panel");
        this.transform.parent = panelInteraction.transform;
        this.transform.localScale = Vector3.zero;
        this.permanent = permanent;

        this.messageText.text = Utils.ParseTokenizedText(messageText);
        this.messageText.GetComponent<BoxCollider>().size = new Vector3(this.messageText.width, this.messageText.height, 0.0f);
        // Moving the centre down by half the height puts the collider's top edge at the label's
        // origin. A 200-high label gets a centre at -100, and integer division also gives -100 for
        // a height of 201.
        this.messageText.GetComponent<BoxCollider>().center = new Vector3(0.0f, -(this.messageText.height / 2), 0.0f);

        this.buttonText.text = Utils.ParseTokenizedText(buttonText);
        TweenScale.Begin(gameObject, 0.2f, Vector3.one);
        if (audiourl == null || audiourl == string.Empty)
        {
            buttonNext.SetActive(true);
            Debug.Log("no deberia ser permanente");
        }
        else
        {
            IsAudioBubble = true;
            buttonNext.SetActive(false);
            PlayAudio();
        }


        if (permanent)
        {
            gameObject.tag = "permanentbubbles";
            NGUITools.SetActive(buttonNext, false);
        }
    }

    /// <summary>
    /// Permanent bubbles ignore presses; others notify the listener and are destroyed at once.
    /// </summary>
    public void PressButton()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        if (!permanent)
        {
            if (listener != null)
            {
                listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
            }
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// The countdown begins only after the load callback sets readyToStart. Permanent bubbles
    /// notify once, guarded by finished: on the first frame when there is no audio, or after the
    /// clip length otherwise.
    /// </summary>
    void Update()
    {
        if (IsAudioBubble && readyToStart)
        {

            waitingPause -= Time.deltaTime;
            if (readyToStart && waitingPause <= 0.0f)
            {
                if (!permanent)
                {
                    buttonNext.SetActive(true);
                }
                AudioButton.GetComponent<UISprite>().color = Color.white;
                AudioButton.GetComponent<BoxCollider>().enabled = true;
                readyToStart = false;
                if (listener != null && permanent && !finished)
                {
                    listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
                    finished = true;
                }

            }
        }

        if (!IsAudioBubble)
        {
            if (listener != null && permanent && !finished)
            {
                listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
                finished = true;
            }
        }
    }

    /// <summary>
    /// Plays the bubble audio if requested.
    /// </summary>
    public void PlayAudio()
    {
        AudioButton.GetComponent<BoxCollider>().enabled = false;
        AudioButton.GetComponent<UISprite>().color = new Color32(100, 100, 100, 255);
        audiourl = Utils.ParseTokenizedText(audiourl);
        FileCacher.LoadFromCacheOrDownload(audiourl, 1, FileCacher.CachingType.AUDIO, null, delegate(WWW www, string filepath)
        {

            // A failed or empty clip makes this a plain bubble, so Update's no-audio branch
            // notifies a permanent bubble's listener on the next frame.
            if (www == null || www.audioClip == null || www.audioClip.length <= 0)
            {

                readyToStart = true;
                IsAudioBubble = false;

                if (!permanent)
                {
                    buttonNext.SetActive(true);
                }
                AudioButton.GetComponent<UISprite>().color = Color.white;
                AudioButton.GetComponent<BoxCollider>().enabled = true;
                Debug.Log("No hay audio: " + audiourl);
            }
            else
            {
                readyToStart = true;
                IsAudioBubble = true;
                audioClip = www.GetAudioClip(false, true);
                // Setting the countdown to the clip length makes the buttons unlock when playback
                // should have ended.
                waitingPause = audioClip.length;
                AudioManager.Instance.PlaySound(audioClip, 6, Constants.voiceVolume, false);
                Debug.Log("Si hay audio");

            }




        });
    }
}
