/*
 * Shared base for the dictionary tabs: the virtual Clear, Initialize, SelectLetter and SelectWord
 * hooks are empty here and overridden by the concrete tabs, while PlayWordAudio gives them one way
 * to play a word's recorded voice. While the audio loads and plays, the given button is grayed out
 * with its collider off, and a coroutine turns it back on once loading fails or the clip's length
 * has passed.
 */
using UnityEngine;

public class DictionaryHUDTab : MonoBehaviour
{
    protected DictionaryHUDTabSelector tabSelector;
    private AudioClip audioClip;
    
    public virtual void Clear()
    {
    }
    
    public virtual void Initialize(DictionaryHUDTabSelector tabSelector)
    {
        Clear();
    }
    
    public virtual void SelectLetter(int index)
    {
    }
    
    public virtual void SelectWord(int index, bool newlyPracticed)
    {
    }
    
    protected void PlayWordAudio(DictionaryWord word, GameObject AudioButton)
    {
        StartCoroutine(ShowAudioButton(AudioButton, false));

        FileCacher.LoadFromCacheOrDownload(word.audio, 1, FileCacher.CachingType.AUDIO, null, delegate(WWW www, string filepath) {
            
            // A missing request, missing clip or zero-length clip re-enables the button at once
            // instead of playing anything.
            if(www == null || www.audioClip == null || www.audioClip.length <= 0)
            {
                StartCoroutine(ShowAudioButton(AudioButton, true));
                Debug.Log("No hay audio");
            }
            else
            {
                audioClip = www.GetAudioClip(false, true);
                AudioManager.Instance.PlayVoice(audioClip);
                StartCoroutine(ShowAudioButton(AudioButton, true, audioClip.length));
                Debug.Log("Si hay audio");
            }
        });
    }
    
    private System.Collections.IEnumerator ShowAudioButton(GameObject AudioButton, bool state, float pause = 0)
    {
        // The delay keeps the button disabled for the whole clip, e.g. a 2.5 second clip
        // re-enables it 2.5 seconds after playback starts.
        yield return new WaitForSeconds(pause);

        TweenColor tc = AudioButton.GetComponent<TweenColor>();
        if (tc != null)
        {
            tc.enabled = state;
        }

        UIButtonColor uibc = AudioButton.GetComponent<UIButtonColor>();
        if (uibc != null)
        {
            uibc.enabled = state;
        }

        AudioButton.GetComponent<BoxCollider>().enabled = state;
        AudioButton.GetComponent<UISprite>().color = (state == true ? (Color32)Color.white : new Color32(100,100,100,255));
    }
}
