using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExerciseMultiSelImage : MonoBehaviour {
    private string CurrentAnswer = string.Empty;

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

    public GameObject option1Button;
    public GameObject option2Button;
    public GameObject option3Button;
    public GameObject option4Button;

    public UISprite option1Sprite;
    public UISprite option2Sprite;
    public UISprite option3Sprite;
    public UISprite option4Sprite;

    public GameObject optionContainer;

    public GameObject StartButton;
    public GameObject Description;

    public UISprite icon_left;
    public UISprite icon_center;
    public UISprite icon_right;
    public UISprite icon_plus;

    private int CurrentQuestion;
    private GameObject Listener;
    private List<ExerciseData> allQuestions;
    private MissionAction.FinishExerciseResult exerciseResult;
    private int activateSkipQuestionCount = 0;
    
    // AUDIO
    private string currentAudioFile = string.Empty;
    private string audioPath = "/exercisesAudios/";

    //Sprite variables
    private int maxQuestionRetries = 3;
    private float maxSpriteWidth = 400;
    private float maxSpriteHeight = 350;

    public void SetIcons(string center_sprite, string left_sprite, string right_sprite)
    {
        if (center_sprite != string.Empty)
        {
            icon_center.spriteName = center_sprite;
            icon_center.MakePixelPerfect();
            NGUITools.SetActive(icon_center.gameObject, true);
        }
        else if (left_sprite != string.Empty && right_sprite != string.Empty)
        {
            icon_left.spriteName = left_sprite;
            icon_right.spriteName = right_sprite;
            icon_left.MakePixelPerfect();
            icon_right.MakePixelPerfect();
            icon_left.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            icon_right.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            NGUITools.SetActive(icon_left.gameObject, true);
            NGUITools.SetActive(icon_right.gameObject, true);
            NGUITools.SetActive(icon_plus.gameObject, true);
        }
    }

    public void Init(List<ExerciseData> allQuestions, GameObject listener, bool Instructions, bool integratePanel, string center_sprite, string left_sprite, string right_sprite) {
        this.Listener = listener;

        AudioManager.Instance.PlayFX("fx_drag", 0.8f);

        SetIcons(center_sprite, left_sprite, right_sprite);

        IncorrectPopUp.enabled = false;
        CorrectPopUp.enabled = false;
        NGUITools.SetActive(TryExButton, false);
        NGUITools.SetActive(NextExButton, false);
        NGUITools.SetActive(playAudioButton, false);
        NGUITools.SetActive(SkipQuestionButton, false);
        exerciseResult = new MissionAction.FinishExerciseResult();

        this.allQuestions = allQuestions;

        if (allQuestions != null && allQuestions.Count > 0)
        {
            Description.transform.FindChild("Description").GetComponent<UILabel>().text = allQuestions[0].instructions;
            CurrentQuestion = -1;
            NextQuestion();
        }
        else
        {
            Debug.LogError("No questions to show!!");
        }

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

        if (integratePanel)
        {
            NGUITools.SetActive(backgroundGroup.gameObject, false);
        }
    }

    private void NextQuestion() {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        if (CurrentQuestion < allQuestions.Count - 1)
        {
            CurrentQuestion++;
            activateSkipQuestionCount = maxQuestionRetries;
            RestoreOptions();
            CorrectPopUp.enabled = false;
            NGUITools.SetActive(NextExButton, false);
            Hide(SkipQuestionButton);

            ExerciseData exer = allQuestions[CurrentQuestion];
            ExerciseTitle.text = exer.title;

            currentAudioFile = exer.audio;

            if (currentAudioFile != null && currentAudioFile.Length > 1)
            {
                TitleWithAudio(true);
            }
            else
            {
                TitleWithAudio(false);
            }


            IList exerciseData = exer.data;
            if (exerciseData.Count < 2)
            {
                NextQuestion();
                return;
            }

            List<string> tempData = new List<string>();

            for (int i = 0; i < exerciseData.Count; i++)
            {
                tempData.Add((string)exerciseData[i]);
            }

            Utils.Shuffle(tempData);

            //Hide optional sprites for questions with fewer than four options
            if (tempData.Count <= 3)
            {
                option4Button.SetActive(false);
                option4Sprite.gameObject.SetActive(false);
            }
            else
            {
                option4Button.SetActive(true);
                option4Sprite.gameObject.SetActive(true);
                Sprite spriteResource = Resources.Load<Sprite>("Sprites/Exercises/" + tempData[3]);
                UI2DSprite option4UI2DSprite = option4Sprite.gameObject.GetComponent<UI2DSprite>();
                if (spriteResource != null && option4UI2DSprite != null)
                {
                    option4Sprite.enabled = false;
                    option4UI2DSprite.enabled = true;
                    option4UI2DSprite.sprite2D = spriteResource;
                    option4UI2DSprite.MakePixelPerfect();
                    SpriteEscale(ref option4UI2DSprite);
                }
                else
                {
                    if (option4UI2DSprite != null) option4UI2DSprite.enabled = false;
                    option4Sprite.enabled = true;
                    option4Sprite.spriteName = tempData[3];
                    option4Sprite.MakePixelPerfect();
                }
            }

            if (tempData.Count == 2)
            {
                option3Button.SetActive(false);
                option3Sprite.gameObject.SetActive(false);
            }
            else
            {
                option3Button.SetActive(true);
                option3Sprite.gameObject.SetActive(true);
                Sprite spriteResource = Resources.Load<Sprite>("Sprites/Exercises/" + tempData[2]);
                UI2DSprite option3UI2DSprite = option3Sprite.gameObject.GetComponent<UI2DSprite>();
                if (spriteResource != null && option3UI2DSprite != null)
                {
                    option3Sprite.enabled = false;
                    option3UI2DSprite.enabled = true;
                    option3UI2DSprite.sprite2D = spriteResource;
                    option3UI2DSprite.MakePixelPerfect();
                    SpriteEscale(ref option3UI2DSprite);
                }
                else
                {
                    if (option3UI2DSprite != null) option3UI2DSprite.enabled = false;
                    option3Sprite.enabled = true;
                    option3Sprite.spriteName = tempData[2];
                    option3Sprite.MakePixelPerfect();
                }
            }

            Sprite spriteResource1 = Resources.Load<Sprite>("Sprites/Exercises/" + tempData[0]);
            UI2DSprite option1UI2DSprite = option1Sprite.gameObject.GetComponent<UI2DSprite>();
            if (spriteResource1 != null && option1UI2DSprite != null)
            {
                option1Sprite.enabled = false;
                option1UI2DSprite.enabled = true;
                option1UI2DSprite.sprite2D = spriteResource1;
                option1UI2DSprite.MakePixelPerfect();
                SpriteEscale(ref option1UI2DSprite);
            }
            else
            {
                if (option1UI2DSprite != null) option1UI2DSprite.enabled = false;
                option1Sprite.enabled = true;
                option1Sprite.spriteName = tempData[0];
                option1Sprite.MakePixelPerfect();
            }

            Sprite spriteResource2 = Resources.Load<Sprite>("Sprites/Exercises/" + tempData[1]);
            UI2DSprite option2UI2DSprite = option2Sprite.gameObject.GetComponent<UI2DSprite>();
            if (spriteResource2 != null && option2UI2DSprite != null)
            {
                option2Sprite.enabled = false;
                option2UI2DSprite.enabled = true;
                option2UI2DSprite.sprite2D = spriteResource2;
                option2UI2DSprite.MakePixelPerfect();
                SpriteEscale(ref option2UI2DSprite);
            }
            else
            {
                if (option2UI2DSprite != null) option2UI2DSprite.enabled = false;
                option2Sprite.enabled = true;
                option2Sprite.spriteName = tempData[1];
                option2Sprite.MakePixelPerfect();
            }

            option1Button.transform.FindChild("label").GetComponent<UILabel>().text = tempData[0];
            option2Button.transform.FindChild("label").GetComponent<UILabel>().text = tempData[1];
            option3Button.transform.FindChild("label").GetComponent<UILabel>().text = tempData.Count == 2 ? string.Empty : tempData[2];
            option4Button.transform.FindChild("label").GetComponent<UILabel>().text = tempData.Count <= 3 ? string.Empty : tempData[3];

        }
        else
        {
            if (Listener != null)
            {
                Listener.SendMessage("OnFinishExercise", exerciseResult, SendMessageOptions.DontRequireReceiver);
            }
            DestroyImmediate(this.gameObject);
        }
    }

    private void SpriteEscale(ref UI2DSprite ui2DSprite)
    {
        float width_ratio = maxSpriteWidth / ui2DSprite.width;
        float height_ratio = maxSpriteHeight / ui2DSprite.height;

        if (width_ratio < height_ratio)
        {
            ui2DSprite.width = (int)(ui2DSprite.width * width_ratio);
            ui2DSprite.height = (int)(ui2DSprite.height * width_ratio);
        }
        else
        {
            ui2DSprite.width = (int)(ui2DSprite.width * height_ratio);
            ui2DSprite.height = (int)(ui2DSprite.height * height_ratio);
        }
    }

    private void RestoreOptions()
    {
        option1Button.GetComponent<Collider>().enabled = true;
        option2Button.GetComponent<Collider>().enabled = true;
        option3Button.GetComponent<Collider>().enabled = true;
        option4Button.GetComponent<Collider>().enabled = true;

        option1Button.GetComponent<UIButton>().UpdateColor(true, true);
        option2Button.GetComponent<UIButton>().UpdateColor(true, true);
        option3Button.GetComponent<UIButton>().UpdateColor(true, true);
        option4Button.GetComponent<UIButton>().UpdateColor(true, true);

        CurrentAnswer = string.Empty;
    }

    public void OptionClicked(GameObject option)
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        option1Button.GetComponent<Collider>().enabled = false;
        option2Button.GetComponent<Collider>().enabled = false;
        option3Button.GetComponent<Collider>().enabled = false;
        option4Button.GetComponent<Collider>().enabled = false;

        option.GetComponent<UIButton>().UpdateColor(false, true);

        CurrentAnswer = option.transform.FindChild("label").GetComponent<UILabel>().text;

        Invoke("CheckResult", 0.5f);
    }

    private void CheckResult()
    {
        if (allQuestions == null || allQuestions.Count < 1)
        {
            return;
        }
        TitleWithAudio(false);

        ExerciseData exer = allQuestions[CurrentQuestion];
        IList exerciseData = exer.data;

        string exerciseAnswer = (string)exerciseData[0];

        if (CurrentAnswer == exerciseAnswer)
        {
            AudioManager.Instance.PlayFX("fx_success", 0.8f);
            ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Ok");

            CorrectPopUp.enabled = true;
            NGUITools.SetActive(NextExButton, true);
            Hide(SkipQuestionButton);
            exerciseResult.correctAnswerCount++;
        }
        else
        {
            AudioManager.Instance.PlayFX("fx_error", 0.8f);
            ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Fail");

            IncorrectPopUp.enabled = true;
            NGUITools.SetActive(TryExButton, true);
            exerciseResult.donePerfectly = false;

            if (!SkipQuestionButton.activeSelf)
            {
                activateSkipQuestionCount--;
                if (activateSkipQuestionCount <= 0)
                {
                    NGUITools.SetActive(SkipQuestionButton, true);
                }
            }
        }
    }

    private void SkipQuestion()
    {
        exerciseResult.incorrectAnswerCount++;
        IncorrectPopUp.enabled = false;
        Hide(TryExButton);
        NextQuestion();
    }

    private void TryAgain()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        if (currentAudioFile != null && currentAudioFile.Length > 1)
        {
            TitleWithAudio(true);
        }

        IncorrectPopUp.enabled = false;
        NGUITools.SetActive(TryExButton, false);
        Hide(SkipQuestionButton);

        ExerciseData exer = allQuestions[CurrentQuestion];
        ExerciseTitle.text = exer.title;

        RestoreOptions();
    }

	private void StartExercise(){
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
            DestroyImmediate(this.gameObject);
        }
    }

    private void SeeTheory(){
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
		Show (SeeExerciseButton);
        Show (Theory);
        Hide (Description);
	}

    private void SeeExercise(){
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        Show(Description);
        Hide(SeeExerciseButton);
        Hide(Theory);
    }
    
    private void Hide(GameObject go){
		NGUITools.SetActive (go, false);
	}
	
	private void Show(GameObject go){
		NGUITools.SetActive (go, true);
	}
    
    void Start(){
    }

    void Update() {
    }

    public void PlayAudio()
    {
        if (currentAudioFile != null && currentAudioFile.Length > 1)
        {
            string audioUrl = currentAudioFile;
            if (!currentAudioFile.Contains("http")) audioUrl = audioPath + currentAudioFile + ".wav";

            FileCacher.LoadFromCacheOrDownload(audioUrl, 1, FileCacher.CachingType.AUDIO, null, (WWW www, string filepath) => {
                if (www != null)
                {
                    AudioClip clip = www.GetAudioClip(false, true);
                    if (clip != null)
                    {
                        Invoke("ForceEnablePlayerButton", clip.length);
                        AudioManager.Instance.PlayVoice(clip);
                    }
                }
            });
        }
    }

    void ForceEnablePlayerButton()
    {
        playAudioButton.GetComponent<Collider>().enabled = true;
    }

    private void TitleWithAudio(bool value)
    {
        Debug.Log("Title with audio? " + value + " " + currentAudioFile);
        NGUITools.SetActive(playAudioButton, value);
        ExerciseTitle.width = value ? 746 : 934;
        Vector3 newPos = ExerciseTitle.transform.localPosition;
        newPos.x = value ? 64f : 0f;
        ExerciseTitle.transform.localPosition = newPos;
    }
}
