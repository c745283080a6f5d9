/*
 * Runs a matching exercise in which the player links each question card to an answer card, over a
 * list of questions shown one after another. Init resets the panel and calls NextQuestion, which
 * advances CurrentQuestion and has Restart lay out the cards. Each ExerciseLinkEntry reports
 * clicks to AnswerClicked, which moves the card between its original slot and the solution pool.
 * CheckResult grades the pool and records the outcome in exerciseResult. After the last question,
 * or when the first question has no data, the result goes to the listener as OnFinishExercise and
 * the panel destroys itself.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System;

public class ExerciseLink : MonoBehaviour
{
    public UISprite backgroundGroup;
    public UILabel ExerciseTitle;
    public GameObject ValidateButton;
    public GameObject TryExButton;
    public GameObject NextExButton;
    public UISprite IncorrectPopUp;
    public UISprite CorrectPopUp;
    public GameObject SeeExerciseButton;
	public GameObject SkipQuestionButton;
    public GameObject Theory;
    public GameObject exerciseContainer;
    public GameObject StartButton;
    public GameObject Description;

    public GameObject[] Answers;
    public GameObject[] Questions;
    public GameObject[] AnswersOriginalPosition;
    public GameObject[] AnswersSolutionPosition;

    public UISprite icon_left;
    public UISprite icon_center;
    public UISprite icon_right;
    public UISprite icon_plus;

    /// <summary>
    /// Answer cards currently placed in the solution slots, by slot index. Filled entries are kept
    /// packed at the front, so placement order decides which slot a card lands in.
    /// </summary>
    GameObject[] SolutionPool = new GameObject[4];

    /// <summary>
    /// Starts at -1 in Init so that the first NextQuestion call moves to question 0.
    /// </summary>
    int CurrentQuestion;
    GameObject Listener;

    string currentAudioFile = string.Empty;
    string audioPath = "/exercisesAudios/";

    List<ExerciseData> allQuestions;
    MissionAction.FinishExerciseResult exerciseResult;
    private Dictionary<ExerciseSortingEntry, ExerciseSortingEntry> answersToOptions = new Dictionary<ExerciseSortingEntry, ExerciseSortingEntry>();

	/// <summary>
	/// Failed validations left before the skip button appears; it is reset to maxQuestionRetries
	/// for each new question.
	/// </summary>
	int activateSkipQuestionCount;
	int maxQuestionRetries = 3;
    /// <summary>
    /// Number of question/answer pairs in use for the current question, from 0 to 4; Restart sets
    /// it.
    /// </summary>
    int currentQuestionOptions = 4;
	
    public void SetIcons(string center_sprite, string left_sprite, string right_sprite)
    {
     	// The center icon takes priority, and left and right are shown only when both are
     	// non-empty. With all three empty, no icon is activated.
     	if (center_sprite != String.Empty)
        {
            this.icon_center.spriteName = center_sprite;
            this.icon_center.MakePixelPerfect();
            NGUITools.SetActive(this.icon_center.gameObject, true);
        }
        else if (left_sprite != String.Empty && right_sprite != String.Empty)
        {
            this.icon_left.spriteName = left_sprite;
            this.icon_right.spriteName = right_sprite;
            this.icon_left.MakePixelPerfect();
            this.icon_right.MakePixelPerfect();
            // The paired icons are shrunk to 80% after MakePixelPerfect, so two of them fit
            // alongside the plus sign.
            this.icon_left.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            this.icon_right.transform.localScale = new Vector3(0.8f, 0.8f, 1);
            NGUITools.SetActive(this.icon_left.gameObject, true);
            NGUITools.SetActive(this.icon_right.gameObject, true);
            NGUITools.SetActive(this.icon_plus.gameObject, true);
        }
    }

    public void Init(List<ExerciseData> allQuestions, GameObject listener, bool Instructions, bool integratePanel, string center_sprite, string left_sprite, string right_sprite)
    {
        AudioManager.Instance.PlayFX("fx_drag");

        this.Listener = listener;

        this.SetIcons(center_sprite, left_sprite, right_sprite);

        this.IncorrectPopUp.enabled = false;
        this.CorrectPopUp.enabled = false;
        NGUITools.SetActive(TryExButton, false);
        NGUITools.SetActive(NextExButton, false);
		NGUITools.SetActive (SkipQuestionButton, false);
        exerciseResult = new MissionAction.FinishExerciseResult();
        this.allQuestions = allQuestions;
		if(allQuestions != null && allQuestions.Count>0)
		{
            // The instructions text is taken from the first question only and is used for the
            // whole exercise.
            Description.transform.FindChild("Description").GetComponent<UILabel>().text = allQuestions[0].instructions;
	    	this.CurrentQuestion = -1;//Reset the question Count;
	        this.NextQuestion();
		}
		else {
			Debug.LogError("No questions to show!!");
		}

        // Without instructions the exercise appears at once. With instructions the Start button
        // and description show first, and the exercise container stays hidden until StartExercise
        // runs.
        if (!Instructions)
        {
            this.Hide(StartButton);
            this.Hide(Description);
            this.Hide(SeeExerciseButton);
            this.Hide(Theory);
        }
        else
        {
            this.Hide(ValidateButton);
            this.Hide(SeeExerciseButton);
            this.Hide(Theory);
            this.Hide(exerciseContainer);
        }

        if (integratePanel)
        {
            NGUITools.SetActive(this.backgroundGroup.gameObject, false);
        }
    }

    void NextQuestion()
    {
        AudioManager.Instance.PlayFX("fx_button");

        // Advances while a question remains; otherwise reports the accumulated result to the
        // listener and removes the panel.
        if (this.CurrentQuestion < this.allQuestions.Count - 1)
        {
            this.CurrentQuestion++;
            this.activateSkipQuestionCount = this.maxQuestionRetries;
            this.CorrectPopUp.enabled = false;
            this.Hide(NextExButton);
            this.Show(exerciseContainer);
            this.Show(ValidateButton);
			this.Hide (SkipQuestionButton);
            ExerciseData data = allQuestions[CurrentQuestion];
            ExerciseTitle.text = data.title;

            Restart();
        }
        else
        {
            if (Listener != null)
                Listener.SendMessage("OnFinishExercise", exerciseResult, SendMessageOptions.DontRequireReceiver);

            DestroyImmediate(this.gameObject);
        }
    }

    void Restart()
    {
        ExerciseData data = allQuestions[CurrentQuestion];
        // data.data is expected to hold two lists, questions at [0] and answers at [1]; each entry
        // is a list of [type, content] strings passed to ExerciseLinkEntry.Init.
        IList list = data.data;

		if (list.Count == 0)
			return;

        IList questions = (IList)list[0];
        IList answers = (IList)list[1];

        // Uses at most 4 pairs, and fewer if either list is shorter. For example, 3 questions and
        // 5 answers give 3 options, and slot 3 is hidden.
        int minLen = Mathf.Min(questions.Count, answers.Count);
        if (minLen < 4)
        {
            currentQuestionOptions = minLen;
        }
        else
        {
            currentQuestionOptions = 4;
        }

        for (int i = 0; i < 4; i++)
        {
			// Every answer card goes back to its original slot, and the pool is cleared, so a
			// retry starts from an empty solution area.
			this.Answers[i].transform.parent = this.AnswersOriginalPosition[i].transform;
            if (i < currentQuestionOptions)
            {
                this.AnswersSolutionPosition[i].SetActive(true); 
                var answersLabel = this.AnswersSolutionPosition[i].transform.Find("questionPool_label").GetComponent<UILabel>();
                answersLabel.enabled = true;
                // The active state is set on the grandparent of the original slot, which is the
                // visible frame around the card.
                this.Show(this.Answers[i].transform.parent.gameObject.transform.parent.gameObject);
            }
            else
            {
                this.AnswersSolutionPosition[i].SetActive(false);
				this.Hide(this.Answers[i].transform.parent.gameObject.transform.parent.gameObject);
            }
			this.Answers[i].transform.localPosition = Vector3.zero;
			this.SolutionPool[i] = null;
        }

        for (int i = 0; i < currentQuestionOptions; i++)
        {
            IList entry = (IList)questions[i];

            // Question cards get no parents, so they only display content and never take part in
            // placement or grading.
            Questions[i].GetComponent<ExerciseLinkEntry>().Init(null, null, (string)entry[0], (string)entry[1], this);
        }

		// The shuffled indexes place answer i on a random card while keeping its solution slot at
		// i, beside question i. For example, with indexes {2,0,1}, answer 0 appears on card 2 and
		// is correct in solution slot 0.
		int[] indexes = {0, 1, 2, 3};
        if (currentQuestionOptions < 4)
        {
            System.Array.Resize(ref indexes, currentQuestionOptions);
        }
        Utils.Shuffle(indexes);
        Debug.Log(indexes);
        for (int i = 0; i < currentQuestionOptions; i++)
        {
            IList entry = (IList)answers[i];

            Answers[indexes[i]].GetComponent<ExerciseLinkEntry>().Init(AnswersOriginalPosition[indexes[i]], AnswersSolutionPosition[i], (string)entry[0], (string)entry[1], this);
        }
    }

    public void AnswerClicked(ExerciseLinkEntry entry)
    {
        AudioManager.Instance.PlayFX("fx_button");

        // A card still in its original slot moves into the first empty pool slot. Otherwise it is
        // taken out of the pool and sent back.
        if (entry.OriginalParent == entry.gameObject.transform.parent.gameObject)
        {
            // If no pool slot is empty, poolIndex stays 0 and the card goes into slot 0.
            int poolIndex = 0;
            for (int i = 0; i < currentQuestionOptions; i++)
            {
                if (SolutionPool[i] == null)
                {
                    poolIndex = i;
                    break;
                }
            }

            entry.gameObject.transform.parent = AnswersSolutionPosition[poolIndex].transform;
            SolutionPool[poolIndex] = entry.gameObject;
            var answersLabel = this.AnswersSolutionPosition[poolIndex].transform.Find("questionPool_label").GetComponent<UILabel>();
            answersLabel.enabled = false;

            // The frame of the emptied original slot is hidden while its card sits in the pool.
            Hide(entry.OriginalParent.transform.parent.gameObject);
        }
        else
        {
            entry.gameObject.transform.parent = entry.OriginalParent.transform;

            // The remaining pool cards are packed to the front in their existing order. For
            // example, removing B from [A,B,C] gives [A,C,null], and C moves into slot 1.
            GameObject[] sorted = new GameObject[currentQuestionOptions];
            int sortedCount = 0;
            for (int i = 0; i < currentQuestionOptions; i++)
            {
                if (SolutionPool[i] != entry.gameObject && SolutionPool[i] != null)
                {
                    sorted[sortedCount] = SolutionPool[i];
                  
                    sortedCount++;
                }
            }
            for (int i = 0; i < currentQuestionOptions; i++)
            {
                SolutionPool[i] = sorted[i];
                if (SolutionPool[i] != null)
                {
                    SolutionPool[i].transform.parent = AnswersSolutionPosition[i].transform;
                    SolutionPool[i].transform.localPosition = Vector3.zero; 
                }
                else 
                {
                    var answersLabel = this.AnswersSolutionPosition[i].transform.Find("questionPool_label").GetComponent<UILabel>();
                    answersLabel.enabled = true;
                    // Any empty slot after packing shows the frame of the returned card again.
                    Show(entry.OriginalParent.transform.parent.gameObject);
                }
            }
        }

        entry.gameObject.transform.localPosition = Vector3.zero;
    }

    void CheckResult()
    {
        // Grading runs only when every pool slot in use is filled; otherwise validation does
        // nothing.
        for (int i = 0; i < currentQuestionOptions; i++)
        {
            if (this.SolutionPool[i] == null)
            {
                return;
            }
        }
        int count = 0;
        for (int i = 0; i < currentQuestionOptions; i++)
        {
            // A card is correct when its current parent is the solution slot assigned in Restart,
            // which is the slot lined up with its matching question.
            if (SolutionPool[i].GetComponent<ExerciseLinkEntry>().SolutionParent == SolutionPool[i].transform.parent.gameObject)
            {
                count++;
            }
        }

        if (count == currentQuestionOptions)
        {
            AudioManager.Instance.PlayFX("fx_success");
            this.ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Ok");
            this.CorrectPopUp.enabled = true;
            Hide(ValidateButton);
            Show(NextExButton);
            Hide(exerciseContainer);
			Hide(SkipQuestionButton);

            // correctAnswerCount goes up once per question, on the first fully correct validation.
            exerciseResult.correctAnswerCount++;
        }
        else
        {
            AudioManager.Instance.PlayFX("fx_error");
            this.ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Fail");
            this.IncorrectPopUp.enabled = true;
            Hide(ValidateButton);
            Show(TryExButton);
            Hide(exerciseContainer);

            // One failed validation is enough to mark the whole exercise as not done perfectly,
            // even if the question is passed later.
            this.exerciseResult.donePerfectly = false;
			// The countdown stops once the skip button is visible. With maxQuestionRetries at 3,
			// the counter goes 2, 1, 0, and the button appears after the third failure.
			if(!SkipQuestionButton.activeSelf)
			{
				this.activateSkipQuestionCount--;
	            if(this.activateSkipQuestionCount<=0)
	            {
	                NGUITools.SetActive(SkipQuestionButton, true);
	            }
			}
            
        }
    }

	private void SkipQuestion()
	{
        // Skipping counts the question as incorrect and then advances exactly as a correct answer
        // would.
        this.exerciseResult.incorrectAnswerCount++;
        this.IncorrectPopUp.enabled = false;
		Hide(TryExButton);
        this.NextQuestion();
	}

    void TryAgain()
    {
        AudioManager.Instance.PlayFX("fx_button");

        this.IncorrectPopUp.enabled = false;
        NGUITools.SetActive(TryExButton, false);
		Hide (SkipQuestionButton);
        ExerciseData data = allQuestions[CurrentQuestion];
        ExerciseTitle.text = data.title;
        Show(exerciseContainer);
        Show(ValidateButton);

        // Restart reshuffles the answers, so a retry shows a new arrangement.
        Restart();
    }

    void StartExercise()
    {
        AudioManager.Instance.PlayFX("fx_button");

        ExerciseData data = allQuestions[CurrentQuestion];
        IList list = data.data;

        // An exercise whose current question has no data ends at once with the current result.
        if (list.Count == 0)
        {
            if (Listener != null)
                Listener.SendMessage("OnFinishExercise", exerciseResult, SendMessageOptions.DontRequireReceiver);

            DestroyImmediate(this.gameObject);
            return;
        }

        Hide(StartButton);
        Show(exerciseContainer);
        Hide(Description);
        Hide(Theory);
        Hide(SeeExerciseButton);
        Show(ValidateButton);
    }

    void SeeTheory()
    {
        AudioManager.Instance.PlayFX("fx_button");

        Show(SeeExerciseButton);
        Show(Theory);
        Hide(Description);
    }

    void SeeExercise()
    {
        AudioManager.Instance.PlayFX("fx_button");

        Show(Description);
        Hide(SeeExerciseButton);
        Hide(Theory);
    }

    void Hide(GameObject go)
    {
        NGUITools.SetActive(go, false);
    }

    void Show(GameObject go)
    {
        NGUITools.SetActive(go, true); 
    }

    //SOUND FUNCTION
    public void PlayAudio()
    {
        // Names with more than one character are played. Anything without "http" is treated as a
        // local name and becomes "/exercisesAudios/<name>.wav".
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

    /// <summary>
    /// Static callback for the cache or download request; it plays the loaded clip as a voice when
    /// a response object arrives.
    /// </summary>
    static System.Action<WWW, string> OnLoadFromCacheOrDownload = delegate(WWW www, string filepath)
    {
        if (www != null)
        {

            AudioClip audio_clip = www.GetAudioClip(false, true);

			AudioManager.Instance.PlayVoice(audio_clip);
        }
    };

}
