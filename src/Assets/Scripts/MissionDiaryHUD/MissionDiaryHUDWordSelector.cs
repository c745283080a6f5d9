/*
 * Shows one word cell in the dictionary tab. Initialize stores the word and its index and picks
 * the found or not-found look from locked. SetFound, SetNotFound and SetSelected recolour the
 * sprite, button states and label, and toggle the shadow and find icon. A press marks an unlocked
 * word as practiced, reports it to the server, and tells the tab to select this index.
 */
using UnityEngine;

public class MissionDiaryHUDWordSelector : MonoBehaviour {
	
	public GameObject background;
	public GameObject backgroundShadow;
	public GameObject findIcon;
	public GameObject practicedIcon;
	public UILabel textLabel;
	
	private MissionDiaryHUDTabDictionary tabDictionary;
	private int index;
	private DictionaryWord dictionaryWord;
	
	public MissionDiaryHUDWordSelector() {
	}
	
	public DictionaryWord Word{
		get{
			return dictionaryWord;
		}
	}
	
	public void Initialize(MissionDiaryHUDTabDictionary tabDictionary, DictionaryWord dictionaryWord, int index, int column)
	{
		// A null word returns early and leaves the selector's fields unset.
		if(dictionaryWord == null)
			return;
		
		this.tabDictionary = tabDictionary;
		this.index = index;
		this.dictionaryWord = dictionaryWord;
		
		this.textLabel.text = dictionaryWord.word;		
		
		if(!dictionaryWord.locked)
			SetFound();
		else
			SetNotFound();
		
		// The practiced icon is only hidden here; for an unlocked, practiced word it keeps the
		// state set on the prefab.
		if(dictionaryWord.locked || !dictionaryWord.practiced)
			practicedIcon.SetActive(false);
		
		// Odd columns mirror the background and its shadow horizontally, e.g. columns 1 and 3 are
		// flipped and 0 and 2 are not.
		if(column % 2 == 1)
		{
			background.transform.localScale = new Vector3(-1, 1, 1);
			backgroundShadow.transform.localScale = new Vector3(-1, 1, 1);
		}
	}
	
	public void SetSelected()
	{
		background.GetComponent<UISprite>().color = new Color(0.17f, 0.62f, 0.65f);
		UIButtonColor buttonColor = background.GetComponent<UIButtonColor>();
		buttonColor.defaultColor = new Color(0.17f, 0.62f, 0.65f);
		buttonColor.hover = new Color(0.12f, 0.5f, 0.49f);
		buttonColor.pressed = new Color(0.08f, 0.31f, 0.32f);
		// OnHover(false) moves the button to the new default colour now, instead of on the next
		// hover change.
		buttonColor.OnHover(false);
		textLabel.color = new Color(1f, 1f, 1f);
		// Unlocked words show the shadow and hide the find icon; locked words do the opposite.
		backgroundShadow.SetActive(!dictionaryWord.locked);
		findIcon.SetActive(dictionaryWord.locked);
	}
	
	public void SetUnselected()
	{
		if(!dictionaryWord.locked)
			SetFound();
		else
			SetNotFound();
	}
	
	public void SetFound()
	{
		// This changes the shared DictionaryWord's locked flag as well as how the cell looks.
		dictionaryWord.locked = false;
		
		background.GetComponent<UISprite>().color = new Color(0.87f, 0.8f, 0.57f);
		UIButtonColor buttonColor = background.GetComponent<UIButtonColor>();
		buttonColor.defaultColor = new Color(0.87f, 0.8f, 0.57f);
		buttonColor.hover = new Color(0.65f, 0.6f, 0.43f);
		buttonColor.pressed = new Color(0.43f, 0.4f, 0.27f);
		buttonColor.OnHover(false);
		textLabel.color = new Color(0.5f, 0.46f, 0.36f);
		backgroundShadow.SetActive(!dictionaryWord.locked);
		findIcon.SetActive(dictionaryWord.locked);
	}
	
	public void SetNotFound()
	{
		dictionaryWord.locked = true;
		
		background.GetComponent<UISprite>().color = new Color(0.98f, 0.96f, 0.85f);
		UIButtonColor buttonColor = background.GetComponent<UIButtonColor>();
		buttonColor.defaultColor = new Color(0.98f, 0.96f, 0.85f);
		buttonColor.hover = new Color(0.73f, 0.72f, 0.64f);
		buttonColor.pressed = new Color(0.49f, 0.48f, 0.43f);
		buttonColor.OnHover(false);
		textLabel.color = new Color(0.83f, 0.79f, 0.65f);
		backgroundShadow.SetActive(!dictionaryWord.locked);
		findIcon.SetActive(dictionaryWord.locked);
	}
	
	public void OnButtonPressed()
	{
		// The practice report goes out at most once per word object, and never for a locked word.
		if(!dictionaryWord.locked && !dictionaryWord.practiced)
		{
			dictionaryWord.practiced = true;
			practicedIcon.SetActive(true);
			Server.PracticeGlossaryWord(dictionaryWord.word);
		}
		// Selection happens whether the word is locked or not.
		tabDictionary.SelectWord(index);
	}
}
