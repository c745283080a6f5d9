/*
 * Represents one clickable option in a sorting exercise: Init fills the label, finds the sprites
 * and resizes them, a click is passed on to the owning exercise, and SetSelected hides the
 * visuals.
 */
using UnityEngine;

public class ExerciseSortingEntry : MonoBehaviour
{
	ExerciseSorting parentExercise;
	
	public ExerciseSorting ParentExercise
	{
		get { return parentExercise; }
	}

	UILabel Label;
	UISprite Background;
	UISprite Shadow;
	
	public string Text
	{
		get {return Label.text;}
	}	

	/// <summary>
	/// Must run before the other members, because Label, the sprites and parentExercise stay null
	/// until it does; children named Label, Background and Shadow must exist.
	/// </summary>
	public void Init(string text, ExerciseSorting parentExercise)
	{
		this.parentExercise = parentExercise;
		Label = transform.Find("Label").GetComponent<UILabel>();
		Label.text = text;
		Background = transform.Find("Background").GetComponent<UISprite>();
		Shadow = transform.Find("Shadow").GetComponent<UISprite>();

		MatchSpriteToLabelSize[] sl = GetComponentsInChildren<MatchSpriteToLabelSize>();
		foreach(MatchSpriteToLabelSize item in sl)
		{
			item.RefreshNow();
		}
	}
	
	public void OnClickMe()
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		parentExercise.OptionClicked(this);
	}
	
	public void SetSelected(bool value)
	{
		AudioManager.Instance.PlayFX("fx_button", 0.8f);
		NGUITools.SetActive(Label.gameObject, !value);
		NGUITools.SetActive(Background.gameObject, !value);
		NGUITools.SetActive(Shadow.gameObject, !value);

		// Disabling the collider stops a selected entry from taking clicks until it is deselected.
		transform.Find("Background").GetComponent<Collider>().enabled = !value;  
	}
	
	void Start()
	{
		
	}
	
	void Update()
	{
		
	}
}
