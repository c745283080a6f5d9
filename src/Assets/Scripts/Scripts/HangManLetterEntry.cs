/*
 * Shows one hangman letter slot; SetLetter stores the letter, hides the blank backgrounds and
 * shows it in upper case.
 */
using UnityEngine;

public class HangManLetterEntry : MonoBehaviour
{

	private char letter;
	public GameObject background;
	public GameObject backgroundShadow;
	public UILabel textLabel;
	
	
	public char Letter
	{
		get
		{
			return letter;
		}
	}
	
	public void Initialize(int index)
	{
		// Odd indices mirror the backgrounds horizontally so neighbouring slots alternate.
		if(index % 2 == 1 )
		{
			background.transform.localScale = new Vector3(-1, 1 , 1);
			backgroundShadow.transform.localScale = new Vector3(-1, 1 , 1);
		}
	}
	
	public void SetLetter(char letter)
	{
		this.letter = letter;
		background.SetActive(false);
		backgroundShadow.SetActive(false);
		string a = "" + letter;
		textLabel.text = a.ToUpper();
    }
}
