/*
 * Runs a word-ordering exercise over a list of questions. For each question, the first data string
 * is the target sentence and an optional second string adds extra words. Both strings are
 * upper-cased, split on spaces, shuffled and placed as entries in the word pool. Clicking a pool
 * entry marks it selected and adds a copy to the answer table; clicking a copy removes it and
 * unselects its source. Checking joins the answer table and compares it with the target, tallying
 * into exerciseResult. After the last question, the result goes to the listener through
 * OnFinishExercise and the object destroys itself.
 */
using System;
using System.Linq;
using System.Text.RegularExpressions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class ExerciseSorting : MonoBehaviour
{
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

	public UIWordWrapTable answerPoolTable;
	public UIWordWrapTable wordsPoolTable;
	public GameObject[] backgroundTabs;

	public GameObject exerciseSortingEntryPrefab;

	public GameObject StartButton;
	public GameObject Description;

	int CurrentQuestion;
	private string currentAudioFile = string.Empty;
	string audioPath = "/exercisesAudios/";


	GameObject Listener;
	List<ExerciseData> allQuestions;

	/// <summary>
	/// Maps each copy in the answer table to the pool entry it came from, so removing a copy can
	/// unselect its source.
	/// </summary>
	Dictionary<ExerciseSortingEntry, ExerciseSortingEntry> answersToOptions = new Dictionary<ExerciseSortingEntry, ExerciseSortingEntry>();

	/// <summary>
	/// Tally sent to the listener: correct checks, skipped questions, and whether any check failed.
	/// </summary>
	MissionAction.FinishExerciseResult exerciseResult;

	public UISprite icon_left;
	public UISprite icon_center;
	public UISprite icon_right;
	public UISprite icon_plus;

	/// <summary>
	/// The center sprite wins. The left and right pair, with the plus icon, shows only when both
	/// names are non-empty; if neither case holds, no icon is activated.
	/// </summary>
	public void SetIcons(string center_sprite, string left_sprite, string right_sprite)
	{
		if (center_sprite != string.Empty)
		{
			icon_center.spriteName = center_sprite;
			icon_center.MakePixelPerfect ();
            NGUITools.SetActive(icon_center.gameObject, true);
		} else if (left_sprite != string.Empty && right_sprite != string.Empty)
		{
			icon_left.spriteName = left_sprite;
			icon_right.spriteName = right_sprite;
			icon_left.MakePixelPerfect ();
			icon_right.MakePixelPerfect ();
			icon_left.transform.localScale = new UnityEngine.Vector3(0.8f, 0.8f, 1);
			icon_right.transform.localScale = new UnityEngine.Vector3(0.8f, 0.8f, 1);
			NGUITools.SetActive(icon_left.gameObject, true);
			NGUITools.SetActive(icon_right.gameObject, true);
			NGUITools.SetActive(icon_plus.gameObject, true);
		}
	}



	public void Init(List<ExerciseData> allQuestions, 
	                 GameObject listener, 
	                 bool Instructions, 
	                 bool integratePanel,
					 string center_sprite, 
					 string left_sprite, 
					 string right_sprite)
	{

		AudioManager.Instance.PlayFX("fx_drag", 0.8f);
		
		this.Listener = listener;

		SetIcons (center_sprite, left_sprite, right_sprite);

		IncorrectPopUp.enabled = false;
		CorrectPopUp.enabled = false;

		NGUITools.SetActive(TryExButton, false);
		NGUITools.SetActive(NextExButton, false);
		NGUITools.SetActive(playAudioButton, false);
		NGUITools.SetActive(SkipQuestionButton, false);

		exerciseResult = new MissionAction.FinishExerciseResult();
		
		this.allQuestions = allQuestions;

		// The instructions text comes from the first question only.
		if (allQuestions != null && allQuestions.Count > 0)
			Description.transform.FindChild("Description").GetComponent<UILabel>().text = allQuestions[0].instructions;

		if (allQuestions != null && allQuestions.Count > 0)
		{
			// Starting at -1 lets NextQuestion advance to index 0.
			CurrentQuestion = -1;
			NextQuestion();
		}
		else
		{
			Debug.LogError("No questions to show!!");
		}
		
		// This runs after NextQuestion, so in instructions mode it hides the container and
		// validate button that NextQuestion just showed; StartExercise shows them again.
		if (!Instructions)
		{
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

		if(integratePanel)
		{
			NGUITools.SetActive(backgroundGroup.gameObject, false);
		}


	}
	
	/// <summary>
	/// Failures left before the skip button appears; reset to maxQuestionRetries for each new
	/// question.
	/// </summary>
	int activateSkipQuestionCount;
	int maxQuestionRetries = 3;

	void NextQuestion()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		// Once the last question is passed, the result goes to the listener and the whole exercise
		// object is destroyed immediately.
		if (CurrentQuestion < allQuestions.Count - 1)
		{
			CurrentQuestion++;
			activateSkipQuestionCount = maxQuestionRetries;
			CorrectPopUp.enabled = false;
			Hide(NextExButton);
			Show(exerciseContainer);
			Show(ValidateButton);
			Hide(SkipQuestionButton);
			ExerciseData question = allQuestions[CurrentQuestion];
			ExerciseTitle.text = Utils.ParseTokenizedText(question.title);

			//Verificamos si tiene audio
			currentAudioFile = question.audio;
			// An audio name must be at least two characters long to count.
			if(currentAudioFile != null && currentAudioFile.Length > 1)
			{
				TitleWithAudio(true);
			}
			else
			{
				TitleWithAudio(false);
			}
			
			RestoreOptions();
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
	
	ExerciseSortingEntry AddWordToPool(string word, UIWordWrapTable parentTable)
	{
		GameObject o = (GameObject)Instantiate(exerciseSortingEntryPrefab);
		o.transform.parent = parentTable.transform;
		o.transform.localPosition = Vector3.zero;
		o.transform.localScale = Vector3.one;
		ExerciseSortingEntry exerciseOption = o.GetComponent<ExerciseSortingEntry>();
		exerciseOption.Init(word, this);
		return exerciseOption;
	}
	
	void RestoreOptions()
	{
		// Children are destroyed from the last index down, so indices stay valid as
		// DestroyImmediate detaches them; the outer loop repeats until the table is empty.
		while (answerPoolTable.transform.childCount > 0)
		{
			for (int i = answerPoolTable.transform.childCount - 1; i >= 0; i--) 
			{
				DestroyImmediate(answerPoolTable.transform.GetChild (i).gameObject);
			}
		}
		while (wordsPoolTable.transform.childCount > 0)
		{
			for (int i = wordsPoolTable.transform.childCount - 1; i >= 0; i--) 
			{
				DestroyImmediate(wordsPoolTable.transform.GetChild(i).gameObject);
			}
		}
		
		ExerciseData question = allQuestions[CurrentQuestion];
		
		currentAudioFile = question.audio;
		// Audio replays each time the options are rebuilt, including after TryAgain.
		if(currentAudioFile != null && currentAudioFile.Length > 1)
		{
			PlayAudio();
		}

		//Aplicamos padding de nombre a las answers
		
		string username = User.GetPlayerName();
		
		// The replacement writes back into question.data itself, so later rebuilds of the same
		// question find no token.
		IList answersArray = question.data;

		for(int i = 0; i < answersArray.Count; i++)
		{
			if(username != null)
			{
				answersArray[i] = Regex.Replace((string)answersArray[i], "\\[avatar\\]", User.GetPlayerName(), RegexOptions.IgnoreCase);
			}
		}

		// With no data, both pools stay empty.
		if(answersArray.Count == 0)
			return;

		string word1 = (string)answersArray[0];
		word1 = word1.Trim().ToUpper();
		string allWords = word1;
		
		// The second string's words join the pool as extras: for "the cat sleeps" and "dog", the
		// pool holds THE, CAT, SLEEPS and DOG in shuffled order.
		if(answersArray.Count > 1)
		{
			string word2 = (string)answersArray[1];
			word2 = word2.Trim().ToUpper();
			allWords = allWords + " " + word2;
		}

		// " "[0] is the space character.
		string[] words = allWords.Split(" "[0]);
		
		Utils.Shuffle(words);
		
		foreach (string w in words)
		{
			AddWordToPool(w, wordsPoolTable);
		}

		wordsPoolTable.Reposition();


	}
	
	public void OptionClicked(ExerciseSortingEntry option)
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		// The parent shows which table the entry sits in: a pool entry is copied into the answer
		// table, and an answer entry is removed.
		if (option.transform.parent == wordsPoolTable.transform)
		{
			option.SetSelected(true);
			ExerciseSortingEntry newOption = AddWordToPool(option.Text, answerPoolTable);
			// The copy's Shadow child is hidden.
			NGUITools.SetActive(newOption.transform.Find("Shadow").GetComponent<UISprite>().gameObject, false);
			answersToOptions.Add(newOption, option);
			answerPoolTable.Reposition();
		}
		else
		{
			ExerciseSortingEntry wordPoolEntry = answersToOptions[option];
			// The copy is removed only while its source entry still exists.
			if (wordPoolEntry != null)
			{
				wordPoolEntry.SetSelected(false);
				DestroyImmediate(option.gameObject);
				answerPoolTable.Reposition();
			}
		}
	}
	
	void CheckResult()
	{
		TitleWithAudio(false);

		string username = User.GetPlayerName();

		string answerInTable = string.Empty;

		// Texts are joined in child order. THE, CAT, SLEEPS gives "THE CAT SLEEPS", which matches
		// a target of "the cat sleeps" after trim and upper-casing; an extra DOG makes the check
		// fail.
		for(int i = 0; i < answerPoolTable.transform.childCount; i++)
		{
			answerInTable += answerPoolTable.transform.GetChild(i).gameObject.GetComponent<ExerciseSortingEntry>().Text + " ";
		}

		answerInTable = answerInTable.TrimEnd();

		ExerciseData question = allQuestions[CurrentQuestion];
		IList answersArray = question.data;
		
		string word1 = (string)answersArray[0];
		word1 = word1.Trim().ToUpper ();

		if (answerInTable == word1)
		{
			AudioManager.Instance.PlayFX("fx_success", 0.8f);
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
			AudioManager.Instance.PlayFX("fx_error", 0.8f);
			ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Fail");
			IncorrectPopUp.enabled = true;
			Hide(ValidateButton);
			Show(TryExButton);
			Hide(exerciseContainer);

			// One failed check marks the whole run as not perfect, even if the question is solved
			// later.
			exerciseResult.donePerfectly = false;

			// The counter only drops while the skip button is hidden. TryAgain hides it, so once
			// the count reaches zero, every later failure shows the button again.
			if(!SkipQuestionButton.activeSelf)
			{
				activateSkipQuestionCount--;
				if(activateSkipQuestionCount <= 0)
				{
					NGUITools.SetActive(SkipQuestionButton, true);
				}
			}
		}
	}
	
	/// <summary>
	/// A skipped question counts as incorrect and moves on without a check.
	/// </summary>
	void SkipQuestion()
	{
		exerciseResult.incorrectAnswerCount++;
		IncorrectPopUp.enabled = false;
		Hide(TryExButton);
		
		NextQuestion();
	}
	
	void TryAgain()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		if(currentAudioFile != null && currentAudioFile.Length > 1)
		{
			TitleWithAudio(true);
		}

		IncorrectPopUp.enabled = false;
		
		NGUITools.SetActive(TryExButton, false);
		Hide(SkipQuestionButton);
		ExerciseData question = allQuestions[CurrentQuestion];
		ExerciseTitle.text = Utils.ParseTokenizedText(question.title);
		
		Show(exerciseContainer);
		Show(ValidateButton);
		
		// Rebuilding clears the answer table, so the player starts the sentence over.
		RestoreOptions();
		
		
	}
	
	void StartExercise()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);

		ExerciseData question = allQuestions[CurrentQuestion];
		IList answersArray = question.data;
		
		// A question with no data ends the whole exercise at once instead of showing it.
		if(answersArray.Count == 0)
		{
			if (Listener != null)
			{
				Listener.SendMessage("OnFinishExercise", exerciseResult, SendMessageOptions.DontRequireReceiver);
			}
			DestroyImmediate(gameObject);
		}
		else 
		{
			Hide(StartButton);
			Show(exerciseContainer);
			
			Hide(Description);
			Hide(Theory);
			Hide(SeeExerciseButton);
			
			Show(ValidateButton);
		}	
	}
	
	void SeeTheory()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		Show(SeeExerciseButton);
		Show(Theory);
		Hide(Description);
	}
	
	void SeeExercise()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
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
	
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
	
	
	/// <summary>
	/// The handler is attached only while enabled, and OnDisable detaches it again.
	/// </summary>
	void OnEnable()
	{
		wordsPoolTable.onReposition += OnWordsPoolTableReposition;
	}
	
	void OnDisable()
	{
		wordsPoolTable.onReposition -= OnWordsPoolTableReposition;
	}
	
	/// <summary>
	/// One background tab per table line: with 2 lines, tabs 0 and 1 are shown and the rest are
	/// hidden.
	/// </summary>
	public void OnWordsPoolTableReposition()
	{
		int lines = wordsPoolTable.Lines;
		for (int i = 0; i < backgroundTabs.Length; i++) 
		{
			NGUITools.SetActive(backgroundTabs[i], i < lines);
		}
	}

	public void PlayAudio()
	{
		if(currentAudioFile != null && currentAudioFile.Length > 1)
		{
			string filePath = currentAudioFile;
			// A value containing "http" is used as it stands; any other becomes a local path,
			// "/exercisesAudios/" plus the name plus ".wav".
			if(!currentAudioFile.Contains("http"))
			{
				filePath = this.audioPath + currentAudioFile + ".wav";
			}
			
			FileCacher.LoadFromCacheOrDownload(filePath, 1, FileCacher.CachingType.AUDIO, null,
			 (WWW www, string filepath) => 
			 {
				if(www != null)
				{
					AudioClip audioClip = www.GetAudioClip(false, true);
					if(audioClip != null)
					{
						// Re-enables the play button's collider once the clip has had time to play
						// through.
						Invoke("ForceEnablePlayerButton", audioClip.length);
						AudioManager.Instance.PlayVoice(audioClip);
					}
				}
			});
		}
	}
	
	void ForceEnablePlayerButton()
	{
		playAudioButton.GetComponent<Collider>().enabled = true;
	}

	void TitleWithAudio(bool value)
	{
		Debug.Log ("Title with audio? " + value + " " + currentAudioFile);
		NGUITools.SetActive(playAudioButton, value);
		// With audio, the title narrows from 934 to 746 and shifts to x 64, leaving 188 units for
		// the play button.
		ExerciseTitle.width = value ? 746 : 934;
		
		Vector3 pos = ExerciseTitle.transform.localPosition;
		pos.x = value ? 64 : 00;
		ExerciseTitle.transform.localPosition = pos;
	}
}
