/*
 * Runs a letter-ordering exercise over a list of questions. Each question's first data string is
 * uppercased, split into single letters and shuffled onto a fixed set of letter buttons, and the
 * player clicks the buttons into an answer pool to rebuild the word. Init stores the questions and
 * listener, then calls NextQuestion, which advances CurrentQuestion and calls RestoreOptions to
 * rebuild the buttons and the pool. OptionClicked moves letters between buttons and pool through
 * answersToOptions, and CheckResult compares the pool text with the word and updates
 * exerciseResult. After the last question the listener receives OnFinishExercise with the result,
 * and this object is destroyed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public class ExerciseSortingLetters : MonoBehaviour {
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
	public GameObject[] LetterButtons;
	public GameObject buttons;
	public UIWordWrapTable answerPoolTable;

	public GameObject ExerciseSortingLettersEntryPrefab;

	public GameObject StartButton;
	public GameObject Description;

	public UISprite icon_left;
	public UISprite icon_center;
	public UISprite icon_right;
	public UISprite icon_plus;
	/// <summary>
	/// Audio name of the current question. A null or one-character value is treated as no audio
	/// everywhere it is checked.
	/// </summary>
	string currentAudioFile = string.Empty;
	/// <summary>
	/// Prefix for audio names that lack "http", so in PlayAudio "q1" becomes
	/// "/exercisesAudios/q1.wav".
	/// </summary>
	string audioPath = "/exercisesAudios/";

	/// <summary>
	/// Index into allQuestions. Init sets it to -1 so that the first NextQuestion call shows
	/// question 0.
	/// </summary>
	int CurrentQuestion;
	GameObject Listener;
	List<ExerciseData> allQuestions;
	/// <summary>
	/// Counts correct and skipped answers and has donePerfectly cleared on any wrong check. It is
	/// sent to the listener once the last question is passed.
	/// </summary>
	MissionAction.FinishExerciseResult exerciseResult;

	/// <summary>
	/// Maps each letter copy created in the answer pool to the letter button it came from, so that
	/// clicking the copy can restore that button.
	/// </summary>
	Dictionary<GameObject, GameObject> answersToOptions = new Dictionary<GameObject, GameObject>();

	/// <summary>
	/// Number of wrong checks left before the skip button appears. NextQuestion resets it to
	/// maxQuestionRetries, but TryAgain does not, so with 3 the third wrong check of a question
	/// shows the skip button.
	/// </summary>
	int activateSkipQuestionCount;
	int maxQuestionRetries = 3;

	/// <summary>
	/// A non-empty center sprite takes precedence. Otherwise both side sprites must be non-empty to
	/// show the left, right and plus icons, and each side icon is scaled to 0.8 after being sized
	/// to its sprite.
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
		// The start-screen instructions come from question 0 only. Question 0 is also loaded here,
		// before the screen choice below.
		if(allQuestions != null && allQuestions.Count > 0)
		{
			// NextQuestion increments before reading, so -1 makes it load question 0.
			CurrentQuestion = -1;
			NextQuestion();
		}
		else
		{
			Debug.LogError("No questions to show!!");
		}
		
		// This block runs after NextQuestion, so the hides in the instructions branch override the
		// container and validate button that NextQuestion just showed. The start screen then stays
		// up until StartExercise.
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
		}

		if (integratePanel) {
			NGUITools.SetActive(backgroundGroup.gameObject, false);
		}
	}
	/// <summary>
	/// Moves to the next question, or ends the exercise when CurrentQuestion is already the last
	/// index. For example, with 3 questions a call at index 2 sends OnFinishExercise and destroys
	/// this object immediately, so nothing on it may be used afterwards.
	/// </summary>
	void NextQuestion() {
		AudioManager.Instance.PlayFX ("fx_button", 0.8f);

		if(CurrentQuestion < allQuestions.Count-1)
		{
			CurrentQuestion ++;

			activateSkipQuestionCount = maxQuestionRetries;

			CorrectPopUp.enabled = false;
			Hide(NextExButton);
			Show(exerciseContainer);
			Show(ValidateButton);
			Hide(SkipQuestionButton);
			
			ExerciseData question = allQuestions[CurrentQuestion];
			ExerciseTitle.text =  question.title;
			
			currentAudioFile = question.audio;
			// Only names longer than one character count as audio. TitleWithAudio then makes room
			// for the play button.
			if (currentAudioFile != null && currentAudioFile.Length > 1) {
				TitleWithAudio (true);
			}
			else
			{
				TitleWithAudio(false);
			}
				
			// RestoreOptions reads allQuestions[CurrentQuestion], so the index must be advanced
			// first.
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
	/// Re-enables every letter button, empties the answer pool, plays any question audio, then lays
	/// out the shuffled letters of the first data string. For example, "sol " with 6 buttons
	/// becomes "SOL": its three letters go in shuffled order to buttons 0 to 2, and buttons 3 to 5
	/// have their sprites, label and collider disabled. An empty data list returns early, leaving
	/// all buttons enabled with their old labels.
	/// </summary>
	void RestoreOptions()
	{
		foreach(GameObject LetterButton in LetterButtons)
		{
			UILabel myLabel = LetterButton.transform.Find("label").GetComponent<UILabel> ();
			UISprite myBg = LetterButton.transform.Find("bg").GetComponent<UISprite> ();
			UISprite myShadow = LetterButton.transform.Find("Shadow").GetComponent<UISprite> ();
			UISprite mySlot = LetterButton.transform.Find("slot").GetComponent<UISprite> ();

			myLabel.enabled = true;
			myBg.enabled = true;
			myShadow.enabled = true;
			mySlot.enabled = true;
			LetterButton.GetComponent<Collider>().enabled = true;
		}
		// DestroyImmediate detaches each child at once, so the pool is empty before new letters
		// are added and CheckResult reads no old entries. Walking from the last index keeps the
		// indices valid as children are removed.
		while(answerPoolTable.transform.childCount > 0) {
			for(int i=answerPoolTable.transform.childCount-1; i>=0; i--) {
				DestroyImmediate(answerPoolTable.transform.GetChild(i).gameObject);
			}
		}

		ExerciseData question = allQuestions[CurrentQuestion];
		
		currentAudioFile = question.audio;
		if (currentAudioFile != null && currentAudioFile.Length > 1) {
			PlayAudio ();
		}
		
		IList options = allQuestions[CurrentQuestion].data;
		if(options.Count == 0)
		{
			return;
		}
		
		//choose first option only
		string word = (string)options[0];
		//make sure that its uppercase and trimmed
		word = word.Trim().ToUpper();

		// Each char becomes its own string, so every button label holds exactly one letter.
		string[] letters = word.Select(x => x.ToString()).ToArray();

		Utils.Shuffle(letters);

		for (int i=0; i<LetterButtons.Length; i++) {
			UILabel myLabel = LetterButtons[i].transform.Find("label").GetComponent<UILabel> ();

			if(i < letters.Length)
			{
				myLabel.text = letters[i];
			}
			else
			{
				UISprite myBg = LetterButtons[i].transform.Find("bg").GetComponent<UISprite> ();
				UISprite myShadow = LetterButtons[i].transform.Find("Shadow").GetComponent<UISprite> ();
				UISprite mySlot = LetterButtons[i].transform.Find("slot").GetComponent<UISprite> ();
				
				myLabel.enabled = false;
				myBg.enabled = false;
				myShadow.enabled = false;
				mySlot.enabled = false;
				LetterButtons[i].GetComponent<Collider>().enabled = false;
			}
		}
	}


	/// <summary>
	/// Instantiates one answer entry under the answer pool, with position and scale reset and its
	/// label set to the letter. Callers arrange it with Reposition.
	/// </summary>
	GameObject AddWordToPool(string word)
	
	{

		GameObject singleLetter = (GameObject)Instantiate (ExerciseSortingLettersEntryPrefab);
		singleLetter.transform.parent = answerPoolTable.transform;
		singleLetter.transform.localPosition = Vector3.zero;
		singleLetter.transform.localScale = Vector3.one;
		UILabel myLabel = singleLetter.transform.Find ("label").GetComponent<UILabel> ();
		myLabel.text = word;

		return singleLetter;
	}
	/// <summary>
	/// Handles clicks from both sides. A child of the buttons container is a letter button;
	/// anything else is treated as an answer entry and must be a key in answersToOptions.
	/// </summary>
	public void OptionClicked(GameObject option)
	{
		AudioManager.Instance.PlayFX ("fx_button", 0.8f);

		if(option.transform.parent == buttons.transform)
		{
			//unmark the button to show answer was selected into te slot
			SetSelected(option, false);

			// SetSelected has just hidden the button and made it unclickable. A copy of its letter
			// goes into the pool, and the copy's UIButtonMessage target points here, so clicking
			// the copy comes back into OptionClicked.
			UILabel myLabel = option.transform.Find("label").GetComponent<UILabel> ();
			GameObject newGO = AddWordToPool(myLabel.text);
			UIButtonMessage letter_button = newGO.GetComponent<UIButtonMessage>();
			letter_button.target = this.gameObject;
			answersToOptions.Add(newGO, option);
			
			answerPoolTable.Reposition();
		}
		else {
			// Re-shows the source button and destroys the entry. Pool order, and so the answer,
			// follows the order in which letters were clicked.
			GameObject matchingButton = answersToOptions[option];
			if(matchingButton != null) {
			SetSelected(matchingButton, true);
			DestroyImmediate(option.gameObject);

			answerPoolTable.Reposition();
			}
		}
	}

	/// <summary>
	/// Shows or hides a letter button's background, shadow and label and toggles its collider. The
	/// slot sprite stays visible, so the empty position remains marked.
	/// </summary>
	void SetSelected(GameObject go, bool value)
	{
		UISprite myBg = go.transform.Find("bg").GetComponent<UISprite> ();
		UISprite myShadow = go.transform.Find("Shadow").GetComponent<UISprite> ();
		UILabel myLabel = go.transform.Find("label").GetComponent<UILabel> ();

		myBg.enabled = value;
		myShadow.enabled = value;
		myLabel.enabled = value;
		go.GetComponent<Collider>().enabled = value;
	}
	
	/// <summary>
	/// Joins the labels of the pool children in child order and compares the result with the first
	/// data string, trimmed and uppercased. For example, the word "Cat" expects "CAT", so clicking
	/// C, T, A gives "CTA" and fails.
	/// </summary>
	void CheckResult()
	{
		TitleWithAudio (false);

		string userAnswer = string.Empty;
		for (int count = 0; count < answerPoolTable.transform.childCount; count++) {
			Transform child = answerPoolTable.transform.GetChild (count);
			UILabel label = child.GetComponentInChildren<UILabel> ();
			userAnswer += label.text;
		}

		ExerciseData currentQuestion = allQuestions[CurrentQuestion];
		IList options = currentQuestion.data;
		
		string wordText = (string)options[0];

		//make sure that its uppercase and trimmed
		wordText = wordText.Trim().ToUpper();

		bool result = userAnswer == wordText;
		
		if (result)
		{
			AudioManager.Instance.PlayFX ("fx_success", 0.8f);
			ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Ok");
			
			CorrectPopUp.enabled = true;
			
			Hide(ValidateButton);
			Show(NextExButton);
			
			Hide(exerciseContainer);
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
			
			exerciseResult.donePerfectly = false;

			// The counter drops only while the skip button is hidden. Once it reaches zero, each
			// later wrong check of the same question shows the button again after TryAgain hides
			// it.
			if(!SkipQuestionButton.activeSelf) {
			activateSkipQuestionCount--;
			if(activateSkipQuestionCount <= 0) {
				NGUITools.SetActive(SkipQuestionButton, true);
			}
			}
		}


	}
	
	/// <summary>
	/// Counts the question as incorrect and moves on. On the last question this ends the exercise
	/// through NextQuestion.
	/// </summary>
	void SkipQuestion()
	{
		exerciseResult.incorrectAnswerCount++;
		
		IncorrectPopUp.enabled = false;
		Hide(TryExButton);
		NextQuestion();
	}
	
	/// <summary>
	/// Re-shows the current question without changing CurrentQuestion. RestoreOptions reshuffles
	/// the letters and clears the pool.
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
		ExerciseTitle.text =  question.title;
		
		Show(exerciseContainer);
		Show(ValidateButton);
		
		RestoreOptions();
	}
	
	/// <summary>
	/// Leaves the start screen. If the current question has no data, the listener instead receives
	/// OnFinish and this object is destroyed.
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
				Listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
			}
			DestroyImmediate(this.gameObject);
		}
		else
		{
			Show(ValidateButton);
			
			Hide(StartButton);
			
			Show(exerciseContainer);
			Hide(Description);
			Hide(Theory);
			Hide(SeeExerciseButton);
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
	
	// Update is called once per frame
	void Update () {
	
	}
	/// <summary>
	/// Names without "http" become local paths under audioPath ending in ".wav". The loaded clip
	/// plays as voice, and ForceEnablePlayerButton is scheduled for the clip's length in seconds.
	/// Nothing happens if the load yields no request or no clip.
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
	/// With audio, the title narrows from 934 to 746 and moves 64 to the right, next to the play
	/// button shown alongside it.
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
