using UnityEngine;


public class MiniGameHangManScene : MonoBehaviour {

	// Define Hangman to set his values from MiniGameHangmanWords
	public MiniGameHangMan hangmanGame;

	// Use this for initialization
	void Start () {
		MiniGameHangManWords usedSet = Resources.Load<MiniGameHangManWords>("Minigames/HangManDictionary");
		if(usedSet != null)
		{
			int rnum = UnityEngine.Random.Range(0, usedSet.words.Count);
			string word = usedSet.words[rnum].word;
			string definition = usedSet.words[rnum].definition;
			
			if(hangmanGame != null)
			{
				hangmanGame.Init(word,definition);
			}
		}
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
