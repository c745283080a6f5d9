using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ExerciseRoll : MonoBehaviour
{
	public UISprite backgroundGroup;
	public GameObject[] ExScrollEntry;
	public Transform ScrollContainer;
    private int ScrollSeparation;
    public int ScrollDistance; // Distance between rows
    public int ScrollHigh; // Height with respect center screen

    private int QuestionCount = 0;
    private int QuestionTotal = 0;
	public UILabel ExerciseTitle;
	public GameObject ValidateButton;
	public GameObject TryExButton;
    public GameObject NextExButton;
	
	public GameObject StartButton;
	public GameObject Description;
	public GameObject Theory;
	
	public UISprite IncorrectPopUp;
	public UISprite CorrectPopUp;
	
	public GameObject SeeExerciseButton;
	public GameObject SkipQuestionButton;
	
	public UILabel ExerciseInstructions;
	
	public UISprite icon_left;
	public UISprite icon_center;
	public UISprite icon_right;
	public UISprite icon_plus;
	
	private List<ExerciseData> QuestionPool;
	private GameObject Listener;
	private MissionAction.FinishExerciseResult exerciseResult;
	private int activateSkipQuestionCount = 0;

    private int maxQuestionRetries = 3;

	void Start () {
		
	}
	
	void Update () {

	}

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
	
	public void Init(List<ExerciseData> Exercise, GameObject Listener, bool Instructions, bool integratePanel, string center_sprite, string left_sprite, string right_sprite)
	{

        AudioManager.Instance.PlayFX("fx_drag", 0.8f);
        ScrollSeparation = 292 + ScrollDistance;

        SetIcons(center_sprite, left_sprite, right_sprite);

        this.Listener = Listener;
		this.QuestionPool = Exercise;
		exerciseResult = new MissionAction.FinishExerciseResult();
        activateSkipQuestionCount = maxQuestionRetries;
		
		QuestionCount = 0;
		QuestionTotal = QuestionPool.Count;
		
		IncorrectPopUp.enabled=false;
		CorrectPopUp.enabled=false;
		Hide (TryExButton);
        Hide(NextExButton);
		Hide (SkipQuestionButton);
		
		ExerciseTitle.text = QuestionPool[QuestionCount].title;
		ExerciseInstructions.text = QuestionPool[QuestionCount].instructions;
		
		List<List<string>> rollsEntries = new List<List<string>>();
		
		
		
		if (QuestionPool[QuestionCount].data != null)
		{
			for ( int rollNumber = 0; rollNumber < QuestionPool[QuestionCount].data.Count; rollNumber++ )
			{
				IList roll = (IList)QuestionPool[QuestionCount].data[rollNumber];
				rollsEntries.Add(new List<string>());
				
				for ( int entryNumber = 0; entryNumber < roll.Count; entryNumber++ )
				{
					string entry = (string)roll[entryNumber];                    
					rollsEntries[rollNumber].Add(entry);
				}
			}
			LoadCurrentRoll(rollsEntries);
		}
		
		if( !Instructions){
			Hide (StartButton);
			Hide (Description);		
			Hide (SeeExerciseButton);
			Hide (Theory);		
		}else{			
			Hide (ValidateButton);
			Hide (SeeExerciseButton);		
			Hide (Theory);		
			Hide (ScrollContainer.gameObject);
		}
		
		if( integratePanel ){
			NGUITools.SetActive(backgroundGroup.gameObject, false);
		}
	}		
	
	private void LoadCurrentRoll( List<List<string>> entry )
	{
		int row = entry.Count;
		ExScrollEntry = new GameObject[row];
		
		ExerciseTitle.text = QuestionPool[QuestionCount].title;
		
		ScrollContainer.transform.localPosition = new Vector3(0f, 0f, 0f);
		
		for ( int i = 0; i < row; i++ )
		{
			ExScrollEntry[i] = Instantiate(Resources.Load("Prefabs/Mission/ExerciseRollEntry")) as GameObject;
			ExScrollEntry[i].transform.parent = ScrollContainer;
			ExScrollEntry[i].transform.localPosition = new Vector3(i*ScrollSeparation, 0f, 0f);
			ExScrollEntry[i].transform.localScale = Vector3.one;
			
			if( i%2!=0 ){
				ExScrollEntry[i].transform.localScale = new Vector3(-1, 1, 1);
				
				UILabel WordSup = ExScrollEntry[i].transform.FindChild ("WordSup").gameObject.GetComponent<UILabel>();
				WordSup.transform.localScale = new Vector3(-1,1,1);
				UILabel Word = ExScrollEntry[i].transform.FindChild ("Word").gameObject.GetComponent<UILabel>();
				Word.transform.localScale = new Vector3(-1,1,1);
				UILabel WordInf = ExScrollEntry[i].transform.FindChild ("WordInf").gameObject.GetComponent<UILabel>();
				WordInf.transform.localScale = new Vector3(-1,1,1);
                UILabel WordTemp = ExScrollEntry[i].transform.FindChild("WordTemp").gameObject.GetComponent<UILabel>();
                WordTemp.transform.localScale = new Vector3(-1, 1, 1);
			}
			
		}
		
		Vector3 auxVector = ScrollContainer.transform.localPosition;
		if (row > 0)
			auxVector.x = auxVector.x - ExScrollEntry[row -1].transform.localPosition.x/2;
		auxVector.y = ScrollHigh;
		ScrollContainer.transform.localPosition = auxVector;
		
		for( int i = 0; i < ExScrollEntry.Length; i++ )
		{
			ExScrollEntry[i].GetComponent<ExerciseRollEntry>().Init(entry[i]);
		}
	}	
	
	private void CheckResult()
	{
		if (ExScrollEntry != null)
		{
			int scrollEntryResult;
			int exerciseResult = 0;
			for( int i = 0; i < ExScrollEntry.Length; i++ )
			{
				scrollEntryResult = ExScrollEntry[i].GetComponent<ExerciseRollEntry>().GetActualWord();
				if ( scrollEntryResult != 0 )
				{
					exerciseResult = -1;
					break;
				}
			}
			
			if ( exerciseResult == 0 )
			{
				AudioManager.Instance.PlayFX("fx_success", 0.8f);
				ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Ok");
				
				CorrectPopUp.enabled = true;
				Hide (ValidateButton );
                Show(NextExButton);
				Hide (ScrollContainer.gameObject);
				Hide (SkipQuestionButton);
				this.exerciseResult.correctAnswerCount++;
			}
			else
			{
				AudioManager.Instance.PlayFX("fx_error", 0.8f);
				ExerciseTitle.text = Localization.instance.Get("ExerciseRoll_Title_Fail");
				
				IncorrectPopUp.enabled = true;
				Hide (ValidateButton);
				Show (TryExButton);
                Hide(ScrollContainer.gameObject);
				this.exerciseResult.donePerfectly = false;
				
				if(!SkipQuestionButton.activeSelf){
					activateSkipQuestionCount--;
					if( activateSkipQuestionCount <= 0 ){
						NGUITools.SetActive(SkipQuestionButton, true);
					}
				}

			}
		}
	}

    private void SkipQuestion()
    {
        exerciseResult.incorrectAnswerCount++;
        IncorrectPopUp.enabled = false;
		Hide (TryExButton);
        NextQuestion();
    }
	
	private void EliminateRolls()
    {
		if( ScrollContainer != null){
		    while (ScrollContainer.transform.childCount > 0)
		    {
                foreach (GameObject childn in ExScrollEntry)
                {
                    DestroyImmediate(childn.gameObject);
		        }
		    }	
		}
	}
	

	private void StartExercise()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        if (QuestionPool[QuestionCount].data.Count == 0)
        {
            if (Listener != null)
            {
                Listener.SendMessage("OnFinishExercise", exerciseResult, SendMessageOptions.DontRequireReceiver);
            }
            DestroyImmediate(this.gameObject);
        }
        else
        {
            Hide(StartButton);
            Show(ValidateButton);
            Hide(Description);
            Hide(Theory);
            Hide(SeeExerciseButton);
            Show(ScrollContainer.gameObject);
        }
	}
	
	private void TryAgain()
    {
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
        IncorrectPopUp.enabled = false;
        Hide(TryExButton);
        Show(ValidateButton);
        Show(ScrollContainer.gameObject);
        Hide(SkipQuestionButton);

        ExerciseTitle.text = QuestionPool[QuestionCount].title;
	}
	
	private void SeeTheory(){
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
		
		Show (SeeExerciseButton);
		Show (Theory);
		Hide (Description);
		
	}

	private void SeeExercise(){
        AudioManager.Instance.PlayFX("fx_button", 0.8f);
		
		Show (Description);
		Hide (SeeExerciseButton);
		Hide (Theory);
	}
	
	private void NextQuestion()
    {

        AudioManager.Instance.PlayFX("fx_button", 0.8f);
		if ( QuestionCount < QuestionTotal -1 ) 
		{	
			activateSkipQuestionCount = maxQuestionRetries;
			
			if(QuestionTotal==0){ return; }
			
			QuestionCount += 1;
			EliminateRolls();
			List<List<string>> rolls = new List<List<string>>();
			foreach (IList roll in QuestionPool[QuestionCount].data)
			{
				rolls.Add(new List<string>());
				foreach (object entry in roll)
					rolls[rolls.Count - 1].Add((string)entry);
			}
			LoadCurrentRoll(rolls);

			CorrectPopUp.enabled=false;
			
			Hide(NextExButton);
			Show(ScrollContainer.gameObject);
			Show(ValidateButton);

            Hide(SkipQuestionButton);

            ExerciseTitle.text = QuestionPool[QuestionCount].title;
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
	
	private void Hide(GameObject go){
		NGUITools.SetActive (go, false);
	}
	
	private void Show(GameObject go){
		NGUITools.SetActive (go, true);
	}
}
