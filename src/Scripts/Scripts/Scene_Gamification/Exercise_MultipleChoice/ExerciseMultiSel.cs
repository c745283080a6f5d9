/*
 * Runs a multiple-choice or true/false quiz over a list of ExerciseData, one question at a time.
 * Init resets the pop-ups and buttons, shows the first question's instructions and calls
 * NextQuestion. NextQuestion shuffles each question's options onto up to four buttons, or shows
 * the true/false pair when there is a single option. OptionClicked records the chosen label and,
 * half a second later, CheckResult compares it with the first entry of the question's data and
 * updates exerciseResult. After the last question the result is sent to Listener through
 * SendMessage, and the object destroys itself.
 */
using System.Collections.Generic;
using System.Text.RegularExpressions;
using UnityEngine;

public class ExerciseMultiSel : MonoBehaviour {
    public UISprite backgroundGroup;
    public UILabel ExerciseTitle;
    public GameObject playAudioButton;
    public GameObject TryExButton;
    public GameObject NextExButton;
    public UISprite IncorrectPopUp;
    public UISprite CorrectPopUp;
    public GameObject SeeExerciseButton;
    public GameObject SkipQuestionButton;
    public GameObject Theory;
    /// <summary>
    /// The four option buttons take shuffled option text. The true/false pair is used instead when
    /// a question has exactly one option.
    /// </summary>
    public GameObject option1Button;
    public GameObject option2Button;
    public GameObject option3Button;
    public GameObject option4Button;
    public GameObject optionTrueButton;
    public GameObject optionFalseButton;
    public GameObject optionContainer;
    public GameObject StartButton;
    public GameObject Description;
    public UISprite icon_left;
    public UISprite icon_center;
    public UISprite icon_right;
    public UISprite icon_plus;

    /// <summary>
    /// Index into allQuestions. It is -1 before the first question, so that NextQuestion's
    /// increment lands on 0.
    /// </summary>
    private int CurrentQuestion;
    /// <summary>
    /// Label text of the clicked button. RestoreOptions clears it before each attempt.
    /// </summary>
    private string CurrentAnswer = string.Empty;
    private GameObject Listener;

    private List<ExerciseData> allQuestions;
    /// <summary>
    /// Taken from ExerciseData.image. Only values containing "http" count as audio to play
    /// automatically.
    /// </summary>
    private string currentAudioFile = string.Empty;
    private string audioPath = "/exercisesAudios/";

    /// <summary>
    /// Update counts clipTime down while isPlaying is set, then re-enables the play button.
    /// </summary>
    private float clipTime;
    private bool isPlaying;

    private MissionAction.FinishExerciseResult exerciseResult;

    /// <summary>
    /// Number of wrong answers allowed on one question before the skip button appears.
    /// activateSkipQuestionCount is reset to it for each new question.
    /// </summary>
    private int maxQuestionRetries = 3;
    private int activateSkipQuestionCount = 0;

    /// <summary>
    /// A non-empty center sprite takes priority; left, right and plus icons are used only when
    /// center is empty and both side names are given. The center icon is loaded from Resources
    /// under Sprites/Exercises and is activated only if both the sprite and a UI2DSprite child are
    /// found.
    /// </summary>
    public void SetIcons(string center_sprite, string left_sprite, string right_sprite) {
        if (center_sprite != string.Empty) {
            Sprite sprite = Resources.Load<Sprite>("Sprites/Exercises/" + center_sprite);
            var spriteToDisplay = icon_center.gameObject.GetComponentInChildren<UI2DSprite>();
            if (sprite != null && spriteToDisplay != null) {
                NGUITools.SetActive(icon_center.gameObject, true);

                spriteToDisplay.sprite2D = sprite;
                spriteToDisplay.MakePixelPerfect();
            }
        } else if (left_sprite != string.Empty && right_sprite != string.Empty) {
            // and the icons left & right with icon plus
            icon_left.spriteName = left_sprite;
            icon_right.spriteName = right_sprite;
            icon_left.MakePixelPerfect();
            icon_right.MakePixelPerfect();
            // The scale is set after MakePixelPerfect, which sizes each icon to its native pixels,
            // so both icons end up at 80% of that size.
            icon_left.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);
            icon_right.transform.localScale = new Vector3(0.8f, 0.8f, 1.0f);

            NGUITools.SetActive(icon_left.gameObject, true);
            NGUITools.SetActive(icon_right.gameObject, true);
            NGUITools.SetActive(icon_plus.gameObject, true);
        }
    }

    /// <summary>
    /// Listener must be set before NextQuestion runs, since NextQuestion reports the result to it
    /// once it runs past the last question.
    /// </summary>
    public void Init(List<ExerciseData> allQuestions, GameObject listener, bool Instructions, bool integratePanel, string center_sprite, string left_sprite, string right_sprite) {
        this.Listener = listener;

    	AudioManager.Instance.PlayFX("fx_drag", 0.8f);
        // Icons
        SetIcons(center_sprite, left_sprite, right_sprite);
        
        // Pop Ups
        IncorrectPopUp.enabled = false;
        CorrectPopUp.enabled = false;
        NGUITools.SetActive(TryExButton, false);
        NGUITools.SetActive(NextExButton, false);
        NGUITools.SetActive(playAudioButton, false);
        NGUITools.SetActive(SkipQuestionButton, false);

        exerciseResult = new MissionAction.FinishExerciseResult();
        this.allQuestions = allQuestions;

        if (allQuestions != null && allQuestions.Count > 0) {
            // Tokens are parsed only in the first question's instructions, and only when a player
            // name exists.
            if (User.GetPlayerName() != null) {
                allQuestions[0].instructions = Utils.ParseTokenizedText(allQuestions[0].instructions);
            }

            Description.transform.FindChild("Description").GetComponent<UILabel>().text = allQuestions[0].instructions;
        }

        if (allQuestions != null && allQuestions.Count > 0) {
            CurrentQuestion = -1;
            NextQuestion();
        }
        else
        {
            Debug.LogError("No questions to show!!");
        }

        // Without instructions, the options show at once. With instructions, the option container
        // stays hidden until StartExercise shows it.
        if (!Instructions)
        {
            Hide(StartButton);
            Hide(Description);
            Hide(SeeExerciseButton);
            Hide(Theory);
        }
        else
        {
            Hide(optionContainer);
            Hide(SeeExerciseButton);
            Hide(Theory);
        }
        // When integratePanel is set, this exercise's own background group is hidden.
        if (integratePanel) {
            NGUITools.SetActive(backgroundGroup.gameObject, false);
        }
    }

    /// <summary>
    /// Either advances to the next question and lays out its options, or, once past the last index,
    /// reports exerciseResult and destroys this object.
    /// </summary>
    private void NextQuestion()
    {
    	AudioManager.Instance.PlayFX("fx_button", 0.8f);
        if (CurrentQuestion < allQuestions.Count - 1)
        {
        	CurrentQuestion++;
            activateSkipQuestionCount = maxQuestionRetries;
            currentAudioFile = string.Empty;
            RestoreOptions();
            CorrectPopUp.enabled = false;
            NGUITools.SetActive(NextExButton, false);
            Hide(SkipQuestionButton);
            
            ExerciseData exData = allQuestions[CurrentQuestion];
            
            // 1.Title - Replace avatar
            if (User.GetPlayerName() != null)
            {
                // Matching is case-insensitive, so "[Avatar]" is replaced too. With no player
                // name, the title keeps its previous text.
                ExerciseTitle.text = Regex.Replace(exData.title, "\\[avatar\\]", User.GetPlayerName(), RegexOptions.IgnoreCase);
            }

            // 3.Audio - Play if exists and activate button
            currentAudioFile = exData.image;

            // The same image value drives the audio and ShowExerciseImage below; audio plays
            // automatically only when the value contains "http".
            if (currentAudioFile != null && currentAudioFile.Length > 1 && currentAudioFile.Contains("http"))
            {
                TitleWithAudio(true);
                PlayAudio();
            }
            else
            {
                TitleWithAudio(false);
            }
            
            // 4.Image - Show image
            ShowExerciseImage(exData.image);

            // 5.Options list
            var options = exData.data;

            // A question with no options is skipped by recursing. If it was the last question, the
            // recursion finishes the exercise.
            if (options.Count == 0){
                NextQuestion();
                return;
            }

            if (options.Count == 1){
                option1Button.SetActive(false);
                option2Button.SetActive(false);
                option3Button.SetActive(false);
                option4Button.SetActive(false);
                optionTrueButton.SetActive(true);
                optionFalseButton.SetActive(true);
            }
            else {
                option1Button.SetActive(true);
                option2Button.SetActive(true);
                option3Button.SetActive(true);
                option4Button.SetActive(true);
                optionTrueButton.SetActive(false);
                optionFalseButton.SetActive(false);

                // The options go into a separate list, so the shuffle leaves exData.data in order;
                // CheckResult relies on data[0] being the correct answer. The avatar replacement
                // is written back into data, so labels and data[0] compare equal.
                List<string> accomodatedQuestions = new List<string>();
                for (int i = 0; i < options.Count; i++) {
                    if (User.GetPlayerName() != null) {
                        options[i] = Regex.Replace((string)options[i], "\\[avatar\\]", User.GetPlayerName(), RegexOptions.IgnoreCase);
                    }
                    accomodatedQuestions.Add((string)options[i]);
                }

                Utils.Shuffle<string>(accomodatedQuestions);

                // With 2 options, buttons 3 and 4 are hidden and their labels emptied; with 3,
                // only button 4 is hidden. Beyond four options, only the first four shuffled
                // entries are shown.
                if (accomodatedQuestions.Count <= 3) {
                    option4Button.SetActive(false);
                }
                if (accomodatedQuestions.Count == 2) {
                    option3Button.SetActive(false);
                }
                option1Button.transform.FindChild("label").GetComponent<UILabel>().text = accomodatedQuestions[0];
                option2Button.transform.FindChild("label").GetComponent<UILabel>().text = accomodatedQuestions[1];
                option3Button.transform.FindChild("label").GetComponent<UILabel>().text = accomodatedQuestions.Count == 2 ? string.Empty : accomodatedQuestions[2];
                option4Button.transform.FindChild("label").GetComponent<UILabel>().text = accomodatedQuestions.Count <= 3 ? string.Empty : accomodatedQuestions[3];
            }
        }
        else {
            if (Listener != null) {
                Listener.SendMessage("OnFinishExercise", exerciseResult, SendMessageOptions.DontRequireReceiver);
            }
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// An empty name, a sprite that fails to load, or a missing UI2DSprite child hides the center
    /// icon.
    /// </summary>
    private void ShowExerciseImage(string spritename) {
        if (spritename != string.Empty) {
            NGUITools.SetActive(icon_center.gameObject, true);

            Sprite sprite = Resources.Load<Sprite>("Sprites/Exercises/" + spritename);
            var spriteToDisplay = icon_center.gameObject.GetComponentInChildren<UI2DSprite>();
            if (sprite != null && spriteToDisplay != null){
                spriteToDisplay.sprite2D = sprite;
                spriteToDisplay.MakePixelPerfect();

                // When the parent's name contains "anchorleft" or "exercisestab"
                // (case-insensitive), the icon is mirrored by negating its local x.
                if (transform.parent.gameObject.name.ToLower().Contains ("anchorleft")) {
                    Vector3 newPosition = icon_center.transform.localPosition;
                    newPosition.x *= -1;
                    icon_center.transform.localPosition = newPosition;
                }

                if (transform.parent.gameObject.name.ToLower().Contains ("exercisestab")) {

                    Vector3 newPosition = icon_center.transform.localPosition;
                    newPosition.x *= -1;
                    icon_center.transform.localPosition = newPosition;
                    icon_center.height = 1920; //height downscaled in unity: 756 
					icon_center.width = 790;  //width downscaled in unity: 311
                }
            }
            else
            {
                NGUITools.SetActive(icon_center.gameObject, false);
            }
        }
        else
        {
            NGUITools.SetActive(icon_center.gameObject, false);
        }
    }

    /// <summary>
    /// Re-enables every option collider and resets its color for a fresh attempt, then replays the
    /// question audio when it is a URL.
    /// </summary>
    private void RestoreOptions()
    {
        option1Button.GetComponent<Collider>().enabled = true;
        option2Button.GetComponent<Collider>().enabled = true;
        option3Button.GetComponent<Collider>().enabled = true;
        option4Button.GetComponent<Collider>().enabled = true;
        optionTrueButton.GetComponent<Collider>().enabled = true;
        optionFalseButton.GetComponent<Collider>().enabled = true;
        option1Button.GetComponent<UIButton>().UpdateColor(true, true);
        option2Button.GetComponent<UIButton>().UpdateColor(true, true);
        option3Button.GetComponent<UIButton>().UpdateColor(true, true);
        option4Button.GetComponent<UIButton>().UpdateColor(true, true);
        optionTrueButton.GetComponent<UIButton>().UpdateColor(true, true);
        optionFalseButton.GetComponent<UIButton>().UpdateColor(true, true);
        CurrentAnswer = string.Empty;

        if (currentAudioFile != null && currentAudioFile.Length > 1 && currentAudioFile.Contains("http")) {
			PlayAudio();
		}
    }

    /// <summary>
    /// Disables every option collider so that no second answer can be given during the half-second
    /// delay before CheckResult. The clicked label becomes CurrentAnswer.
    /// </summary>
    public void OptionClicked(GameObject option)
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        option1Button.GetComponent<Collider>().enabled = false;
        option2Button.GetComponent<Collider>().enabled = false;
        option3Button.GetComponent<Collider>().enabled = false;
        option4Button.GetComponent<Collider>().enabled = false;
        optionTrueButton.GetComponent<Collider>().enabled = false;
        optionFalseButton.GetComponent<Collider>().enabled = false;

        option.GetComponent<UIButton>().UpdateColor(false, true);
        CurrentAnswer = option.transform.FindChild("label").GetComponent<UILabel>().text;

        base.Invoke("CheckResult", 0.5f);
    }

    private void CheckResult()
    {
        if (allQuestions == null || allQuestions.Count < 1) {
            return;
        }
        TitleWithAudio(false);
        ExerciseData exData = allQuestions[CurrentQuestion];
        var options = exData.data;
        string answer = (string)options[0]; //make sure that the first option it's allways the correct answer

        // For true/false questions, only truthiness is compared: "verdadero" or "true" in any case
        // counts as true. For example, with answer "Verdadero" and clicked label "TRUE", both
        // sides are true, so CurrentAnswer becomes "Verdadero" and the answer matches.
        if (optionTrueButton.activeInHierarchy) {
            if ((answer.ToLower() == "verdadero" || answer.ToLower() == "true") == (CurrentAnswer.ToLower() == "verdadero" || CurrentAnswer.ToLower() == "true")) {
                CurrentAnswer = answer;
            }
        }

        // Apart from the true/false case above, the match is exact and case-sensitive against the
        // label text.
        if (CurrentAnswer == answer)
        {
        	AudioManager.Instance.PlayFX("fx_success", 0.8f);
            ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Ok");
            CorrectPopUp.enabled = true;
            NGUITools.SetActive(NextExButton, true);
            Hide(SkipQuestionButton);
            // Counted per correct answer, whether or not wrong tries came first. Any wrong try
            // clears donePerfectly.
            exerciseResult.correctAnswerCount++;
        }
        else
        {
            AudioManager.Instance.PlayFX("fx_error", 0.8f);
            ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Fail");
            IncorrectPopUp.enabled = true;
            NGUITools.SetActive(TryExButton, true);
            exerciseResult.donePerfectly = false;
            // The countdown stops once skip is visible. With 3 retries, the third wrong answer
            // takes the count from 1 to 0 and shows the skip button.
            if (!SkipQuestionButton.activeSelf) {
                activateSkipQuestionCount --;
                if (activateSkipQuestionCount <= 0) {
                    NGUITools.SetActive(SkipQuestionButton, true);
                }
            }
        }
    }

    /// <summary>
    /// Counts the question as incorrect and advances. NextQuestion hides the skip button and resets
    /// the retry count.
    /// </summary>
    private void SkipQuestion() {
        exerciseResult.incorrectAnswerCount++;
        IncorrectPopUp.enabled = false;
        Hide(TryExButton);
        NextQuestion();
    }

    /// <summary>
    /// Restores the question title and re-enables the options after a wrong answer. The play button
    /// is shown for any audio value longer than one character, not only URLs.
    /// </summary>
    private void TryAgain() {
      AudioManager.Instance.PlayFX("fx_button", 0.8f);
        if (currentAudioFile != null && currentAudioFile.Length > 1) {
            TitleWithAudio(true);
        }      IncorrectPopUp.enabled = false;
        NGUITools.SetActive(TryExButton, false);
        Hide(SkipQuestionButton);
        
        ExerciseData exData = allQuestions[CurrentQuestion];
            
        // 1.Title - Replace avatar
        if (User.GetPlayerName() != null)
        {
            ExerciseTitle.text = Regex.Replace(exData.title, "\\[avatar\\]", User.GetPlayerName(), RegexOptions.IgnoreCase);
        }
        RestoreOptions();
    }

    /// <summary>
    /// Swaps the instruction screen for the option container. The else branch finishes the exercise
    /// the same way NextQuestion does.
    /// </summary>
    private void StartExercise()
    {
    	AudioManager.Instance.PlayFX("fx_button", 0.8f);
        if (CurrentQuestion < allQuestions.Count)
        {
            Hide(StartButton);

            Show(optionContainer);
            Hide(Description);
            Hide(Theory);
            Hide(SeeExerciseButton);
        }
        else
        {
            if (Listener != null)
            {
                Listener.SendMessage("OnFinishExercise", exerciseResult, SendMessageOptions.DontRequireReceiver);
            }
            DestroyImmediate(gameObject);
        }
    }

    /// <summary>
    /// Shows the theory panel in place of the description.
    /// </summary>
    private void SeeTheory() {
    	AudioManager.Instance.PlayFX("fx_button", 0.8f);
        Show(SeeExerciseButton);
        Show(Theory);
        Hide(Description);
    }

    private void SeeExercise() {
    	  AudioManager.Instance.PlayFX("fx_button", 0.8f);
        Show(Description);
        Hide(SeeExerciseButton);
        Hide(Theory);
    }

    private void Hide(GameObject go) {
        NGUITools.SetActive(go, false);
    }

    private void Show(GameObject go) {
        NGUITools.SetActive(go, true);
    }

	void Start () {
	}

    /// <summary>
    /// Names without "http" are resolved to audioPath + name + ".wav". After the clip loads through
    /// FileCacher, the play button collider is re-enabled once the clip's length has elapsed.
    /// </summary>
    public void PlayAudio() {
        if (currentAudioFile != null && currentAudioFile.Length > 1) {
            string url = currentAudioFile;
            if (!currentAudioFile.Contains("http")) {
              url = audioPath + currentAudioFile + ".wav";
            }
            FileCacher.LoadFromCacheOrDownload (url, 1, FileCacher.CachingType.AUDIO, null, delegate (WWW www, string filepath) {
                if (www != null) {
                    AudioClip audioClip = www.GetAudioClip (false, true);
                    if (audioClip != null) {
                        base.Invoke("ForceEnablePlayerButton", audioClip.length);
                        AudioManager.Instance.PlayVoice(audioClip);
                    }
                }
            });
        }
    }

    void ForceEnablePlayerButton() {
        playAudioButton.GetComponent<Collider>().enabled = true;
    }

    /// <summary>
    /// With audio, the title is narrowed and shifted right by 64 to make room for the play button;
    /// without audio, it uses the full width at x 0.
    /// </summary>
    private void TitleWithAudio(bool value) {
      UnityEngine.Debug.Log("Title with audio? " + value + " " + currentAudioFile);
        NGUITools.SetActive(playAudioButton, value);
        ExerciseTitle.width = value? 746 : 934;  //width downscaled in unity
        Vector3 newPosition = ExerciseTitle.transform.localPosition;
        newPosition.x = value ? 64f : 0f;
        ExerciseTitle.transform.localPosition = newPosition;
    }

    /// <summary>
    /// Restores the play button's collider and white icon once clipTime runs out.
    /// </summary>
    void Update () {

        // Color playback Button
        if (isPlaying) {
            clipTime -= Time.deltaTime;
            if (clipTime <= 0f) {
                playAudioButton.GetComponent<Collider>().enabled = true;
                playAudioButton.transform.FindChild("Icon").gameObject.GetComponent<UISprite>().color = Color.white;
                isPlaying = false;
            }
        }        
    }
}
