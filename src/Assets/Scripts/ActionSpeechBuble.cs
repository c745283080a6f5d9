/*
 * Shows a speech bubble above a scene object with a tokenized message, a next button and an
 * optional voice clip, and sends the listener "OnFinish" when done. Init sizes the font by message
 * length, clamps the label width and widens the bubble to fit. It then either shows next at once
 * or hides it and starts PlayAudio. The load callback sets readyToStart and waitingPause, Update
 * counts down the clip length, and then it unlocks the buttons and notifies permanent bubbles
 * once. Non-permanent bubbles finish through PressButton.
 */
using UnityEngine;

/// <summary>
/// ActionSpeechBuble
/// Creates a bubble with a message and, optionally, an audio file. 
/// </summary>
public class ActionSpeechBuble : MonoBehaviour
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
    /// <summary>
    /// Seconds left before the audio button unlocks; it starts at 1 and is replaced by the clip
    /// length once a clip loads.
    /// </summary>
    private float waitingPause = 1f;

    private int maxBubbleWidth = 800;
    private int minBubbleWidth = 474;

    public void Init(GameObject listener, GameObject obj, string messageText, string buttonText, bool permanent, string audiourl = null, AudioSource Asource = null)
    {
        // A null url hides the audio button; an empty string leaves it visible but still skips
        // playback below.
        if (audiourl == null)
        {
            AudioButton.SetActive(false);
        }

        this.audioSource = Asource;

        this.listener = listener;
        this.audiourl = Utils.ParseTokenizedText(audiourl);
        gameObject.GetComponent<AttachPanelToObject>().Init(obj.transform, AttachPanelToObject.AnchorPointOptions.top, new Vector3(0f, 0.14f, 0f));

        GameObject panelInteraction = GameObject.Find("Panel");
        this.transform.parent = panelInteraction.transform;
        this.transform.localScale = Vector3.zero;
        this.permanent = permanent;

        this.messageText.text = Utils.ParseTokenizedText(messageText);
        this.buttonText.text = Utils.ParseTokenizedText(buttonText);

        // Thresholds use the raw text length before token parsing: 30 characters gives size 77, 50
        // gives 62, 70 gives 56, and 20 or fewer gives 86.
        if (messageText.Length > 60)
        {
            this.messageText.fontSize = 56;
        }
        else if (messageText.Length > 40)
        {
            this.messageText.fontSize = 62;
        }
        else if (messageText.Length > 20)
        {
            this.messageText.fontSize = 77;
        }
        else
            this.messageText.fontSize = 86;

        


        // Width is clamped to the 474 to 800 range; when clamped, ResizeHeight keeps that width
        // and lets the label grow in height instead.
        if (this.messageText.width > maxBubbleWidth)
        {
            Debug.Log("El largo del label es: " + this.messageText.width);
            this.messageText.width = maxBubbleWidth;
           this.messageText.overflowMethod = UILabel.Overflow.ResizeHeight;
        }
        else if (this.messageText.width < minBubbleWidth)
        {
            Debug.Log("El largo del label es: " + this.messageText.width);
            this.messageText.width = minBubbleWidth;
            this.messageText.overflowMethod = UILabel.Overflow.ResizeHeight;
        }

        // The bubble is 76 wider than the label, so an 800-wide label gives an 876-wide bubble.
        int widthLabel = this.messageText.width + 76;
        bubble.width = widthLabel;

        TweenScale.Begin(gameObject, 0.2f, Vector3.one);

        if (audiourl == null || audiourl == string.Empty)
        {
            buttonNext.SetActive(true);
        }
        else
        {
            IsAudioBubble = true;
            buttonNext.SetActive(false);
            PlayAudio();
        }
           

        // Permanent bubbles get the "permanentbubbles" tag and never show the next button;
        // PressButton does nothing for them.
        if (permanent)
        {
            gameObject.tag = "permanentbubbles";
            NGUITools.SetActive(buttonNext, false);
        }
    }

    /// <summary>
    /// Only non-permanent bubbles respond: the listener gets OnFinish first, then the bubble is
    /// destroyed immediately.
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
    /// Permanent bubbles report OnFinish once, guarded by finished: on the first frame if there is
    /// no audio, or once the clip length has elapsed if there is. The countdown starts only after
    /// the load callback sets readyToStart, so download time is not counted.
    /// </summary>
    void Update()
    {
        if (IsAudioBubble && readyToStart)
        {
            
            waitingPause -= Time.deltaTime;
            if (readyToStart && waitingPause <= 0.0f)
            {
                AudioButton.GetComponent<UISprite>().color = Color.white;
                AudioButton.GetComponent<BoxCollider>().enabled = true;
                if (!permanent)
                {
                    buttonNext.SetActive(true);
                }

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

            // A failed load or empty clip turns this into a plain bubble: with IsAudioBubble
            // false, Update takes the no-audio branch and notifies a permanent bubble's listener
            // on the next frame.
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
                Debug.Log("<color=red>No hay audio: </color>" + audiourl);
            }
            else
            {
                readyToStart = true;
                IsAudioBubble = true;
                audioClip = www.GetAudioClip(false, true);
                waitingPause = audioClip.length;
                AudioManager.Instance.PlayVoice(audioClip);
                Debug.Log("<color=green>Si hay audio</color> " + audiourl);

            }




        });
    }
}
