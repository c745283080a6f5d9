/*
 * A word button for a sorting exercise: Init sets its label text, caches its child sprites and
 * resizes them to fit, and clicks are forwarded to the parent exercise.
 */
using UnityEngine;

public class ExerciseSortingWordsEntry : MonoBehaviour {

	ExerciseSortingWords parentExercise;
	UILabel Label;
	UISprite Background;
	UISprite Shadow;

	public ExerciseSortingWords ParentExercise {
		get { return parentExercise; }
	}

	public string Text {
		get { return Label.text; }
	}

	/// <summary>
	/// Must be called before the other members, which use the fields set here.
	/// </summary>
	public void Init(string text, ExerciseSortingWords parentExercise)
	{
		this.parentExercise = parentExercise;
		Label = transform.Find("Label").GetComponent<UILabel>();
		Label.text = text;
		Background = transform.Find("Background").GetComponent<UISprite>();
		Shadow = transform.Find("Shadow").GetComponent<UISprite>();

		MatchSpriteToLabelSize[] matches = GetComponentsInChildren<MatchSpriteToLabelSize>();
		foreach(MatchSpriteToLabelSize match in matches)
		{
			match.RefreshNow();
		}
	}

	public void OnClickMe() {
		AudioManager.Instance.PlayFX ("fx_button", 0.8f);

		parentExercise.OptionClicked(this);
	}

	/// <summary>
	/// True hides the label, background and shadow and disables the background collider, false
	/// restores them, and the button sound plays either way.
	/// </summary>
	public void SetSelected(bool value) {
		AudioManager.Instance.PlayFX ("fx_button", 0.8f);

		NGUITools.SetActive(Label.gameObject, !value);
		NGUITools.SetActive(Background.gameObject, !value);
		NGUITools.SetActive(Shadow.gameObject, !value);
		transform.Find("Background").GetComponent<Collider>().enabled = !value;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
