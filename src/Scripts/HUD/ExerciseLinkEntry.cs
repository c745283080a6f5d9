/*
 * Provides one card of the matching exercise, either a question or an answer, showing an image,
 * text or audio button according to the type string it is given. Init stores the card's original
 * and solution slots, which ExerciseLink compares against the card's current parent to move and
 * grade it. Clicks are passed back to the owning ExerciseLink, and audio cards load and play their
 * clip.
 */
using UnityEngine;
using System;

public class ExerciseLinkEntry : MonoBehaviour
{
    GameObject originalParent;
    public GameObject OriginalParent { get { return originalParent; } }

    GameObject solutionParent;
    public GameObject SolutionParent { get { return solutionParent; } }

    public UISprite image;
    public UISprite audio;
    public UILabel text;
    ExerciseLink parentExercise;

    string audioPath = "/exercisesAudios/";
    public string currentAudioFile = string.Empty;

    float maxSpriteWidth = 196;
    float maxSpriteHeight = 240;

    /// <summary>
    /// For answer cards, originalParent is the slot the card starts in and solutionParent is the
    /// slot where it counts as correct. Question cards receive null for both. A type other than
    /// "image", "text" or "audio" leaves the visuals unchanged.
    /// </summary>
    public void Init(GameObject originalParent, GameObject solutionParent, string type, string data, ExerciseLink parentExercise)
    {
        this.parentExercise = parentExercise;
        this.originalParent = originalParent;
        this.solutionParent = solutionParent;

        if (type == "image")
        {
            if (audio != null)
            {
                NGUITools.SetActive(audio.gameObject, false);
            }
            NGUITools.SetActive(text.gameObject, false);
            NGUITools.SetActive(image.gameObject, true);

            // A Sprite loaded from Resources under Sprites/Exercises is tried first, through a
            // UI2DSprite. If either is missing, the atlas sprite named by data is shown instead.
            var sprite = Resources.Load<Sprite>("Sprites/Exercises/" + data);
            UI2DSprite sprite2D = image.gameObject.GetComponent<UI2DSprite>();

            if (sprite != null && sprite2D != null)
            {
                image.enabled = false;
                sprite2D.enabled = true;
                sprite2D.sprite2D = sprite;
                sprite2D.MakePixelPerfect();
                SpriteEscale(ref sprite2D);
            }
            else
            {
                if (sprite2D != null)
                {
                    sprite2D.enabled = false;
                }
                image.enabled = true;
                image.spriteName = data;
                image.MakePixelPerfect();
            }
        }
        else if (type == "text")
        {
            if (audio != null)
            {
                NGUITools.SetActive(audio.gameObject, false);
            }
            NGUITools.SetActive(text.gameObject, true);
            NGUITools.SetActive(image.gameObject, false);

            text.text = data;
        }
        else if (type == "audio")
        {
            currentAudioFile = data;

            if (audio != null)
            {
                NGUITools.SetActive(audio.gameObject, true);
            }
            NGUITools.SetActive(text.gameObject, false);
            NGUITools.SetActive(image.gameObject, false);
        }
    }

    /// <summary>
    /// Scales to fit inside 196x240 while keeping the aspect ratio, and also scales up small
    /// images. For example, 392x240 gives ratios 0.5 and 1.0 and becomes 196x120, while 98x60 gives
    /// ratios 2 and 4 and also becomes 196x120. The results are truncated to whole pixels.
    /// </summary>
    void SpriteEscale(ref UI2DSprite ui2DSprite)
    {
        float xRatio = maxSpriteWidth / ui2DSprite.width;
        float yRatio = maxSpriteHeight / ui2DSprite.height;

        if (xRatio < yRatio)
        {
            ui2DSprite.width = (int) (ui2DSprite.width * xRatio);
            ui2DSprite.height = (int) (ui2DSprite.height * xRatio);
        }
        else
        {
            ui2DSprite.width = (int) (ui2DSprite.width * yRatio);
            ui2DSprite.height = (int) (ui2DSprite.height * yRatio);
        }
    }

    public void AnswerClicked()
    {
        AudioManager.Instance.PlayFX("fx_button");

        this.parentExercise.AnswerClicked(this);
    }

    //SOUND FUNCTION
    public void PlayAudio()
    {
        if (currentAudioFile != null && currentAudioFile.Length > 1)
        {
            string fullPath = currentAudioFile;

            if (!currentAudioFile.Contains("http"))
            {
                fullPath = audioPath + currentAudioFile + ".wav";
            }

            FileCacher.LoadFromCacheOrDownload(fullPath, 1, FileCacher.CachingType.AUDIO, null, OnLoadFromCacheOrDownload);

        }
    }

    void ForceEnablePlayerButton()
    {
        // Re-enables the audio button's collider so the clip can be played again.
        audio.GetComponent<Collider>().enabled = true;
    }

    void OnLoadFromCacheOrDownload(WWW www, string filepath)
    {
        if (www != null)
        {

            AudioClip audio_clip = www.GetAudioClip(false, true);
            if (audio_clip != null)
            {
                // Schedules the collider to be re-enabled once the clip's full length has passed.
                this.Invoke("ForceEnablePlayerButton", audio_clip.length);

				AudioManager.Instance.PlayVoice(audio_clip);
            }
        }
    }

}
