/*
 * Runs a word-ordering exercise. Each question's data strings are the words of the answer in their
 * correct order; they are token-parsed, shuffled into a words pool, and the player clicks them
 * into an answer pool to rebuild the sequence. Init stores the questions and listener and calls
 * NextQuestion, which advances CurrentQuestion and calls RestoreOptions to rebuild both pools.
 * OptionClicked moves words between the pools through answersToOptions, and CheckResult compares
 * the answer entries with the data list position by position. After the last question the listener
 * receives OnFinishExercise with exerciseResult, and the object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Text.RegularExpressions;
using System.Collections.Generic;

public class ExerciseSortingWords : MonoBehaviour {
	public UISprite backgroundGroup;

	public UILabel ExerciseTitle;
	public GameObject playAudioButton;
	public GameObject ValidateButton;
	public GameObject TryExButton;
	public GameObject NextExButton;
	public UISprite IncorrectPopUp;
	public UISprite CorrectPopUp;
	public GameObject SeeExerciseButton;
	public GameObject SkipQuestionButton;
	public GameObject Theory;
	public GameObject exerciseContainer;
	
	/// <summary>
	/// Holds the words the player has chosen, in click order. CheckResult reads it in child order.
	/// </summary>
	public UIWordWrapTable answerPoolTable;
	/// <summary>
	/// Holds the shuffled words to choose from. Chosen words stay here, marked as selected.
	/// </summary>
	public UIWordWrapTable wordsPoolTable;
	
	public GameObject slotsContainer;

	public GameObject ExerciseSortingWordsEntryPrefab;

	public GameObject StartButton;
	public GameObject Description;

	public UISprite icon_left;
	public UISprite icon_center;
	public UISprite icon_right;
	public UISprite icon_plus;

	string currentAudioFile = string.Empty;
	string audioPath = "/exercisesAudios/";

	int CurrentQuestion;
	GameObject Listener;
	List<ExerciseData> allQuestions;
	MissionAction.FinishExerciseResult exerciseResult;

	/// <summary>
	/// Maps each answer-pool entry to the words-pool entry it copies, so that removing the answer
	/// can unmark the original.
	/// </summary>
	Dictionary<ExerciseSortingWordsEntry, ExerciseSortingWordsEntry> answersToOptions = new Dictionary<ExerciseSortingWordsEntry, ExerciseSortingWordsEntry>();

	/// <summary>
	/// Number of wrong checks left before the skip button shows. It is reset for each new question
	/// but not by TryAgain, so with 3 the third wrong check of one question reveals the button.
	/// </summary>
	int activateSkipQuestionCount;
	int maxQuestionRetries = 3;

	/// <summary>
	/// A non-empty center sprite takes precedence. Otherwise both side sprites are needed to show
	/// the pair and the plus icon, with each side icon scaled to 0.8.
	/// </summary>
	public void SetIcons(string center_sprite, string left_sprite, string right_sprite){
		if(center_sprite != string.Empty){
			icon_center.spriteName = center_sprite;
			icon_center.MakePixelPerfect();
			NGUITools.SetActive(icon_center.gameObject, true);
		} else if(left_sprite != string.Empty && right_sprite != string.Empty){
			icon_left.spriteName = left_sprite;
			icon_right.spriteName = right_sprite;
			icon_left.MakePixelPerfect();
			icon_right.MakePixelPerfect();
			icon_left.transform.localScale = new Vector3(0.8f,0.8f,1f);
			icon_right.transform.localScale = new Vector3(0.8f,0.8f,1f);
			NGUITools.SetActive(icon_left.gameObject, true);
			NGUITools.SetActive(icon_right.gameObject, true);
			NGUITools.SetActive(icon_plus.gameObject, true);
		}
	}

	public void Init(List<ExerciseData> allQuestions, GameObject listener, bool Instructions, bool integratePanel, string center_sprite, string left_sprite, string right_sprite)
	{
		AudioManager.Instance.PlayFX ("fx_drag", 0.8f);

		Listener = listener;

		SetIcons (center_sprite, left_sprite, right_sprite);

		IncorrectPopUp.enabled = false;
		CorrectPopUp.enabled = false;
		
		NGUITools.SetActive (TryExButton, false);
		NGUITools.SetActive (NextExButton, false);
		NGUITools.SetActive (playAudioButton, false);
		NGUITools.SetActive (SkipQuestionButton, false);
		
		exerciseResult = new MissionAction.FinishExerciseResult();
		
		this.allQuestions = allQuestions;

		if(allQuestions != null && allQuestions.Count > 0)
			Description.transform.FindChild("Description").GetComponent<UILabel>().text = allQuestions[0].instructions;
		// Question 0 supplies the start-screen instructions. NextQuestion loads it before the
		// screen choice below hides or shows parts of it.
		if(allQuestions != null && allQuestions.Count > 0)
		{
			CurrentQuestion = -1;
			NextQuestion();
		}
		else
		{
			Debug.LogError("No questions to show!!");
		}

		// This block runs after NextQuestion, so in the instructions branch these hides override
		// what NextQuestion showed and keep the start screen up, with slotsContainer left visible.
		if (Instructions == false) {
			Hide(StartButton);
			Hide(Description);
			Hide(SeeExerciseButton);
			Hide(Theory);
		}
		else
		{
			Hide(ValidateButton);
			Hide(SeeExerciseButton);
			Hide(Theory);
			Hide(exerciseContainer);
			Show(slotsContainer);
		}

		if (integratePanel) {
			NGUITools.SetActive(backgroundGroup.gameObject, false);
		}
	}
	/// <summary>
	/// Advances to the next index; past the last one it sends OnFinishExercise and destroys this
	/// object at once. For example, with 2 questions a call at index 1 ends the exercise.
	/// </summary>
	void NextQuestion() {
		AudioManager.Instance.PlayFX ("fx_button", 0.8f);

		if(CurrentQuestion < allQuestions.Count-1)
		{
			CurrentQuestion ++;

			activateSkipQuestionCount = maxQuestionRetries;

			CorrectPopUp.enabled = false;
			Hide(NextExButton);
			Hide(SkipQuestionButton);
			Show(exerciseContainer);
			Show(slotsContainer);
			Show(ValidateButton);

			ExerciseData question = allQuestions[CurrentQuestion];
			// The title goes through Utils.ParseTokenizedText here and again in TryAgain.
			ExerciseTitle.text =  Utils.ParseTokenizedText(question.title);

			currentAudioFile = question.audio;
			if (currentAudioFile != null && currentAudioFile.Length > 1) {
				TitleWithAudio (true);
			}
			else
			{
				TitleWithAudio(false);
			}

			RestoreOptions();
		}
		else
		{
			if(Listener != null)
			{
				Listener.SendMessage("OnFinishExercise", exerciseResult, SendMessageOptions.DontRequireReceiver);
			}
			DestroyImmediate(this.gameObject);
		}
	}

	/// <summary>
	/// Instantiates an entry under the given table and initialises it with its text and this
	/// component. Copies in the answer pool have their shadow hidden.
	/// </summary>
	ExerciseSortingWordsEntry AddWordToPool(string word, UIWordWrapTable parentTable)
	{
		GameObject newGO = (GameObject)Instantiate(ExerciseSortingWordsEntryPrefab);
		newGO.transform.parent = parentTable.transform;
		newGO.transform.localPosition = Vector3.zero;
		newGO.transform.localScale = Vector3.one;

		// Hide the shadow if it's on the answer table
		if(parentTable == answerPoolTable) {
			NGUITools.SetActive(newGO.transform.Find("Shadow").GetComponent<UISprite>().gameObject, false);
		}

		ExerciseSortingWordsEntry newEntry = newGO.GetComponent<ExerciseSortingWordsEntry>();
		newEntry.Init(word, this);
		return newEntry;
	}

	/// <summary>
	/// Empties both pools, plays any question audio, then fills the words pool with every data
	/// string, token-parsed and shuffled. Each call builds all new entries, including calls from
	/// TryAgain. An empty data list leaves both pools empty.
	/// </summary>
	void RestoreOptions()
	{
		// DestroyImmediate removes children at once, so the tables are empty before new entries
		// are added. Walking backwards keeps the indices valid.
		while(answerPoolTable.transform.childCount > 0) {
			for(int i=answerPoolTable.transform.childCount-1; i>=0; i--) {
				DestroyImmediate(answerPoolTable.transform.GetChild(i).gameObject);
			}
		}
		while(wordsPoolTable.transform.childCount > 0) {
			for(int i=wordsPoolTable.transform.childCount-1; i>=0; i--) {
				DestroyImmediate(wordsPoolTable.transform.GetChild(i).gameObject);
			}
		}

		ExerciseData question = allQuestions[CurrentQuestion];

		if (currentAudioFile != null && currentAudioFile.Length > 1) {
			PlayAudio ();
		}

		IList options = question.data;
		if(options.Count == 0)
		{
			return;
		}

		string username = User.GetPlayerName();

		string[] allOptions = new string[options.Count];
		for(int i=0; i< options.Count; i++) {
			if(username != null)
			{
				allOptions[i] = Utils.ParseTokenizedText((string)options[i]);
			}
		}

		Utils.Shuffle(allOptions);

		foreach(string option in allOptions)
		{
			AddWordToPool(option, wordsPoolTable);
		}
		wordsPoolTable.Reposition();
	}
	
	/// <summary>
	/// A click on an entry in the words pool marks it selected and adds a copy to the answer pool.
	/// A click anywhere else is on an answer copy, which must be a key in answersToOptions; that
	/// copy is destroyed and its original unmarked.
	/// </summary>
	public void OptionClicked(ExerciseSortingWordsEntry option)
	{
		AudioManager.Instance.PlayFX ("fx_button", 0.8f);

		if(option.transform.parent == wordsPoolTable.transform)
		{
			//mark the selected option, so the user cant click it again
			option.SetSelected(true);

			ExerciseSortingWordsEntry newEntry = AddWordToPool(option.Text, answerPoolTable);

			answersToOptions.Add(newEntry, option);

			answerPoolTable.Reposition();
		}
		else
		{
			ExerciseSortingWordsEntry matchingButton = answersToOptions[option];
			if(matchingButton != null)
			{
				matchingButton.SetSelected(false);
				DestroyImmediate(option.gameObject);
				answerPoolTable.Reposition();
			}
		}
	}

	/// <summary>
	/// First replaces "[avatar]" in each data string with the player name, ignoring case, and
	/// writes the result back into the question's list. The check then requires the answer pool to
	/// hold as many entries as the list, with each entry's Text equal to the string at the same
	/// index. For example, data "I", "am", "[avatar]" with player name P passes only for answers
	/// "I", "am", "P" in that order.
	/// </summary>
	void CheckResult()
	{
		TitleWithAudio (false);

		ExerciseData currentQuestion = allQuestions[CurrentQuestion];
		IList options = currentQuestion.data;

		string username = User.GetPlayerName();

		for(int i=0; i<options.Count;i++) {
			if(username != null)
			{
				options[i] = Regex.Replace((string)options[i], "\\[avatar\\]", User.GetPlayerName(), RegexOptions.IgnoreCase);
			}
		}

		bool result = true;
		if(options.Count == answerPoolTable.transform.childCount) {
			for(int i=0; i<answerPoolTable.transform.childCount; i++) {
				Transform child = answerPoolTable.transform.GetChild(i);
				ExerciseSortingWordsEntry entry = child.gameObject.GetComponent<ExerciseSortingWordsEntry>();
				if(entry.Text != (string)options[i])
				{
					result = false;
					break;
				}
			}
		}
		else
			result = false;
		
		if (result)
		{
			AudioManager.Instance.PlayFX ("fx_success", 0.8f);
			ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Ok");
			
			CorrectPopUp.enabled = true;
			
			Hide(ValidateButton);
			Show(NextExButton);
			
			Hide(exerciseContainer);
			Hide(slotsContainer);
			Hide(SkipQuestionButton);

			exerciseResult.correctAnswerCount++;
		}
		else
		{
			AudioManager.Instance.PlayFX ("fx_error", 0.8f);
			ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Fail");
			
			IncorrectPopUp.enabled = true;
			Hide(ValidateButton);
			Show(TryExButton);
			Hide(exerciseContainer);
			Hide(slotsContainer);

			exerciseResult.donePerfectly = false;

			// The counter drops only while the skip button is hidden. Once it reaches zero, each
			// later wrong check of the question shows the button again after TryAgain hides it.
			if(!SkipQuestionButton.activeSelf) {
				activateSkipQuestionCount--;
				if(activateSkipQuestionCount <= 0) {
					NGUITools.SetActive(SkipQuestionButton, true);
				}
			}
		}
	}

	/// <summary>
	/// Counts the question as incorrect and continues. On the last question this ends the exercise.
	/// </summary>
	void SkipQuestion()
	{
		exerciseResult.incorrectAnswerCount++;

		IncorrectPopUp.enabled = false;
		Hide(TryExButton);
		NextQuestion();
	}
	
	/// <summary>
	/// Re-shows the current question. RestoreOptions rebuilds and reshuffles both pools and clears
	/// the answers.
	/// </summary>
	void TryAgain()
	{
		AudioManager.Instance.PlayFX ("fx_button", 0.8f);

		if (currentAudioFile != null && currentAudioFile.Length > 1) {
			TitleWithAudio (true);
		}

		IncorrectPopUp.enabled = false;
		NGUITools.SetActive(TryExButton, false);
		Hide(SkipQuestionButton);
		
		ExerciseData question = allQuestions[CurrentQuestion];
		ExerciseTitle.text =  Utils.ParseTokenizedText(question.title);

		Show(exerciseContainer);
		Show(ValidateButton);
		Show(slotsContainer);
		
		RestoreOptions();
	}

	/// <summary>
	/// Leaves the start screen for the current question. If it has no data, the method instead
	/// sends OnFinishExercise and destroys this object.
	/// </summary>
	void StartExercise()
	{
		AudioManager.Instance.PlayFX ("fx_button", 0.8f);

		ExerciseData question = allQuestions[CurrentQuestion];
		IList options = question.data;
		if(options.Count == 0)
		{
			if(Listener != null)
			{
				Listener.SendMessage("OnFinishExercise", exerciseResult, SendMessageOptions.DontRequireReceiver);
			}
			DestroyImmediate(this.gameObject);
		}
		else
		{
			Hide(StartButton);

			Show(exerciseContainer);
			Show(slotsContainer);
			Hide(Description);
			Hide(Theory);
			Hide(SeeExerciseButton);

			Show(ValidateButton);
		}
	}

	void SeeTheory() {
		AudioManager.Instance.PlayFX ("fx_button", 0.8f);
		Show (SeeExerciseButton);
		Show (Theory);
		Hide (Description);
	}
	void SeeExercise() {
		AudioManager.Instance.PlayFX ("fx_button", 0.8f);
		Show (Description);
		Hide (SeeExerciseButton);
		Hide (Theory);
	}

	void Hide(GameObject go) {
		NGUITools.SetActive(go, false);
	}
	void Show(GameObject go) {
		NGUITools.SetActive(go, true);
	}

	// Use this for initialization
	void Start () {
		
	}
	/// <summary>
	/// Names without "http" map to audioPath plus the name plus ".wav", so "w1" becomes
	/// "/exercisesAudios/w1.wav". Once loaded, the clip plays as voice and ForceEnablePlayerButton
	/// is scheduled for after its length.
	/// </summary>
	public void PlayAudio()
	{
		if (currentAudioFile != null && currentAudioFile.Length > 1) {
			string audiouri = currentAudioFile;
			
			if(!currentAudioFile.Contains("http")){
				audiouri = audioPath + currentAudioFile + ".wav";
			}
			
			FileCacher.LoadFromCacheOrDownload(audiouri, 1, FileCacher.CachingType.AUDIO, null, delegate(WWW www, string filepath) {		
				if(www!=null) 
				{
					AudioClip clip = www.GetAudioClip(false, true);
					if(clip!=null) {
						Invoke("ForceEnablePlayerButton", clip.length);
						AudioManager.Instance.PlayVoice(clip);
					}
				}
			});
		}
	}
	
	void ForceEnablePlayerButton() {
		playAudioButton.GetComponent<Collider>().enabled = true;
	}

	/// <summary>
	/// With audio, the title is 746 wide and shifted 64 to the right beside the play button, which
	/// is shown too. Without audio, it is 934 wide at x 0.
	/// </summary>
	void TitleWithAudio(bool value) {
		Debug.Log ("Title with audio? " + value + " " + currentAudioFile);
		NGUITools.SetActive (playAudioButton, value);
		
		ExerciseTitle.width = (value == true) ? 746 : 934;
		Vector3 temp = ExerciseTitle.transform.localPosition;
		temp.x = (value == true) ? 64 : 0;
		ExerciseTitle.transform.localPosition = temp;
	}
}
