/*
 * Clickable question row: Awake writes questionText into the child "Text" label, Start finds and
 * hides the Result_V and Result_F markers, and MarkAsAsked locks the row and shows one marker.
 */
using UnityEngine;

public class QuestionEntry : MonoBehaviour 
{
	public int QuestionID;
	public int propertyID;
	public int propertyValue;
	public string questionText;
	public Color32 DisabledColor = Color.white;
	
	Transform Correct;
	Transform Incorrect;
	
	void Start ()
	{
		Correct = transform.FindChild("Result_V");
		Incorrect = transform.FindChild("Result_F");
		
		Correct.gameObject.SetActive(false);
		Incorrect.gameObject.SetActive(false);
	}
	
	void Awake()
	{
		Refresh();
	}
	
	public void Refresh()
	{
		transform.FindChild("Text").GetComponent<UILabel>().text = questionText;
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
	
	/// <summary>
	/// Relies on Start having found the markers; either outcome disables the collider so the
	/// question cannot be clicked again, and tints it with DisabledColor.
	/// </summary>
	public void MarkAsAsked(bool answercorrect)
	{
		if(answercorrect)
		{
			transform.GetComponent<BoxCollider>().enabled = false;
			transform.GetComponent<UISprite>().color = DisabledColor;
			Correct.gameObject.SetActive(true);
			Incorrect.gameObject.SetActive(false);
		}
		else
		{
			transform.GetComponent<BoxCollider>().enabled = false;
			transform.GetComponent<UISprite>().color = DisabledColor;
			Correct.gameObject.SetActive(false);
			Incorrect.gameObject.SetActive(true);
		}
	}
	
	/// <summary>
	/// Only stores the text; Refresh must be called to show it on the label.
	/// </summary>
	public void SetQuestionText(string text)
	{
		questionText = text;
	}
	
	public void SetQuestionParameters(int cat, int val)
	{
		propertyID = cat;
		propertyValue = val;
	}
}
