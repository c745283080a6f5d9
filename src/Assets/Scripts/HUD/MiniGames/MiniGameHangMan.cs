/*
 * Runs one hangman round. Init builds a letter slot for each character of the word under the
 * Letters grid. Each key press arrives at LetterSelected, which reveals matching slots and counts
 * down LettersToWin or lives, then shows the end screen after a one-second Invoke through
 * InvokeReward and RewardScreen. In multiplayer, every press passes the turn to the other side
 * through punAvatar.ChangeTurnHangMan with a health code, and SendChangeTurn reads that same code
 * when the turn comes back. FinalResult is shared between the move handlers and InvokeReward. Init
 * must run before any key is pressed, because LettersArray and LettersObject are filled there.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using System.Globalization;

//data structure
using System.Xml.Serialization;


public class MiniGameHangMan : MonoBehaviour
{

	
	private string keyWord = "palabra";

	public UIGrid Letters;
	private char[] LettersArray;
	private GameObject[] LettersObject;
	/// <summary>
	/// Counts word positions still hidden; a letter that appears twice takes two off in one press,
	/// since every matching position is revealed.
	/// </summary>
	private int LettersToWin;
	/// <summary>
	/// 1 for a win and -1 for a loss, read later by the delayed InvokeReward call.
	/// </summary>
	private int FinalResult;

	public HealthBarManager HealthPlayer;
	public HealthBarManager HealthGuest;
	public GameObject PortraitPlayer;
	public GameObject PortraitGuest;

	public UILabel Definition;
	private string keyWordDefinition = "Definicion de la palabra";
	private int lives = 6;

	public GameObject YourTurnMessage;
	public GameObject WaitTurnMessage;
	public GameObject Keyboard;

	public GameObject StartScreen;
	public GameObject GameScreen;
	public GameObject EndScreen;
	public GameObject ErrorScreen;

	//connection components
	private bool multiplayer;
	private bool imHost = true;

	public string dictionariesPath = "Minigames/Hangman";

	private PUNAvatar punAvatar;
	private int remotePunID;

	//connection components
	private GameObject listener;

	private static Dictionary<string, int> js; 

	//Guest Components
	private List<int> GuestAppareanceSet;
	private Gender GuestGender;
	
	/// <summary>
	/// Outside multiplayer the player's portrait is set, the guest bar and portrait are hidden and
	/// the keyboard is shown here; in multiplayer the portraits are set by StartGame instead, and
	/// the multiplayer fields keep their defaults when Multiplayer is false.
	/// </summary>
	public void Init(string KeyWordString, string keyWordDefinitionString, bool Multiplayer = false,
	                 List<int> appareanceSet = null, Gender gender = Gender.MALE, bool host = true, 
	                 PUNAvatar remotePun = null, int remotePunID = -1, int lives = 6)
	{
		if(Multiplayer)
		{
			multiplayer = Multiplayer;
			imHost = host;
			punAvatar = remotePun;
			this.remotePunID = remotePunID;
			
			//Guest Components
			GuestAppareanceSet = appareanceSet;
			GuestGender = gender;
		}
		else
		{
			PortraitPlayer.GetComponent<PortraitManager>().SetAppareance( User.GetAppareanceSet() , User.GetGender(), "HUD");
			HealthGuest.gameObject.SetActive(false);
			PortraitGuest.SetActive(false);
			SetInterface(true);
		}

		keyWord = KeyWordString;
		keyWordDefinition = keyWordDefinitionString;
		this.lives = lives;
		Definition.text = keyWordDefinition;
		LettersArray =keyWord.ToCharArray();
		LettersObject = new GameObject[LettersArray.Length];
		LettersToWin = LettersArray.Length;
		// Each WordLetter prefab gets its index, so LettersObject[j] matches LettersArray[j] when
		// LetterSelected reveals a position.
		for(int j = 0; j < LettersArray.Length; j++)
		{
			GameObject letterObject = Instantiate(Resources.Load("Prefabs/MiniGames/Components/WordLetter")) as GameObject;
			letterObject.GetComponent<HangManLetterEntry>().Initialize(j);
			letterObject.transform.parent = Letters.transform;
			letterObject.transform.localScale = new Vector3(1.5f,1.5f,1.5f);
			LettersObject[j] = letterObject;
		}
		// Shifts the grid left by half its span to centre the word; for example, 7 letters with a
		// cellWidth of 50 give 50*6/2 = 150.
		float totalSize = Letters.cellWidth*(LettersArray.Length-1)/2;
		Vector3 tf = Letters.transform.localPosition;
		Letters.transform.localPosition = new Vector3(-totalSize,tf.y,tf.z);
		Letters.repositionNow = true;
	}

	#region listener
	public void SetListener(GameObject listener)
	{
		this.listener = listener;
	}
	
	#endregion
	// Use this for initialization
	void Start()
	{

	}
	
	// Update is called once per frame
	void Update()
	{
	}

	/// <summary>
	/// LetterButton is a child of the pressed key, and its parent holds the label plus the
	/// Background and ShadowBackground children that DisableKeyBoardButton changes.
	/// </summary>
	public void LetterSelected(GameObject LetterButton)
	{

		bool losehearth = true;
		bool won =false;
		bool exit = false;
		if(LettersToWin>0 && lives>0)
		{
			Transform tf = LetterButton.transform.parent; //parent transform component;
			UILabel lb = tf.GetComponentInChildren<UILabel>();
			if(lb!=null)
			{
				string text = lb.text;
				int i=0;
				foreach (char item in LettersArray) 
				{
					
					string iny = string.Empty+item;
					int res = 0;
					
					// When either side is ñ, the comparison ignores only case, so ñ never matches
					// n; otherwise accents and symbols are ignored in the current culture, so
					// pressing a also reveals á.
					if(string.Compare(text, "ñ",true)==0 || string.Compare(iny, "ñ",true)==0)
					{
						res= string.Compare( iny, text,true);
					}
					else
					{
						res= string.Compare( iny, text,CultureInfo.CurrentCulture, CompareOptions.IgnoreSymbols | CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace);
					}
					
					if(res == 0)
					{
						DisableKeyBoardButton(tf, true); //Disable button, Right letter
						
						losehearth = false;
						// The slot shows the word's own character, so an accented letter keeps its
						// accent.
						LettersObject[i].transform.GetComponentInChildren<HangManLetterEntry>().SetLetter(item);
						LettersToWin--;
					}
					i++;
				}
				if(LettersToWin<=0)
				{
					Keyboard.SetActive(false);
					FinalResult = 1;
					Invoke("InvokeReward", 1f);
					won = true;
				}
				// A wrong guess costs one life, and reaching 0 ends the round as a loss with the
				// same one-second delay as a win.
				if(losehearth)
				{
					HealthPlayer.LooseHealth(); //Animation (Optional-Include)
					DisableKeyBoardButton(tf, false); //Disable button, Wrong letter
					lives--;
					if(lives <= 0)
					{
						Keyboard.SetActive(false);
						FinalResult = -1;
						Invoke("InvokeReward", 1f);
						exit = true;
					}
				}
			}
		}
		
		if(multiplayer)
		{
			// Health code sent to the other side: -2 means this player ran out of lives, -1 a
			// wrong guess, 1 the word completed, and 0 a correct letter that did not finish the
			// word.
			int health = 0;
			if (losehearth)
			{
				if(exit)
				{
					health = -2;
				}
				else 
				{
					health = -1;
				}
			}
			else
			{
				if (won)
				{
					health = 1;
				}
				else
				{
					health = 0;
				}
			}
			
			// The keyboard stays hidden until SendChangeTurn hands the turn back.
			SetInterface(false);
			punAvatar.ChangeTurnHangMan(remotePunID, health);
		}
		
	}
	
	public void InvokeReward()
	{
		RewardScreen(FinalResult, lives);
	}

	/// <summary>
	/// Both branches turn off the key's shadow, hover colour, click message and collider; only the
	/// tint differs, faint black for a hit and faint red for a miss.
	/// </summary>
	private void DisableKeyBoardButton(Transform tf, bool correct)
	{
		if (correct)
		{
			Color color = new Color(0,0,0,0.2f);
			tf.FindChild("ShadowBackground").gameObject.SetActive(false);
			Transform child = tf.FindChild("Background");
			child.GetComponent<UIButtonColor>().enabled = false;
			child.GetComponent<UIButtonMessage>().enabled = false;
			child.GetComponent<BoxCollider>().enabled = false;
			UISprite sp = child.GetComponent<UISprite>();
			sp.color = color;
		}
		else
		{
			Color color = new Color(1,0,0,0.2f);
			tf.FindChild("ShadowBackground").gameObject.SetActive(false);
			Transform child = tf.FindChild("Background");
			child.GetComponent<UIButtonColor>().enabled = false;
			child.GetComponent<UIButtonMessage>().enabled = false;
			child.GetComponent<BoxCollider>().enabled = false;
			UISprite sp = child.GetComponent<UISprite>();
			sp.color = color;
		}
	}

	/// <summary>
	/// A guest (imHost false) starts in the waiting state, and the host starts with the keyboard
	/// shown.
	/// </summary>
	public void StartGame()
	{
		if (GameScreen != null && StartScreen != null)
		{
			GameScreen.SetActive(true);
			StartScreen.SetActive(false);
			PortraitPlayer.GetComponent<PortraitManager>().SetAppareance( User.GetAppareanceSet() , User.GetGender(), "HUD");
			
			if(multiplayer)
			{
				PortraitGuest.GetComponent<PortraitManager>().SetAppareance( GuestAppareanceSet , GuestGender, "HUD");
			}
			if(!imHost)
			{
				SetInterface(false);
			}
			else
			{
				SetInterface(true);
			}
		}
	}

	public void RewardScreen(int result ,int hearths)
	{
		if (GameScreen != null && EndScreen != null)
		{
			EndScreen.SetActive(true);
			GameScreen.SetActive(false);
			EndScreen.GetComponent<MiniGameHangManEnd>().Initialize(result, hearths);
		}
	}
	
	/// <summary>
	/// The remote side is told first, and the listener is notified only in single-player. The
	/// object is then destroyed, and if the game ran as its own scene, control returns to the House
	/// scene.
	/// </summary>
	public void ExitGame()
	{
		if(punAvatar != null)
		{
			punAvatar.ExitHangMan(remotePunID);
		}

		if (!multiplayer && listener!=null)
		{
			listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
		}

		DestroyImmediate(this.gameObject);


		if(Application.loadedLevelName == "MiniGameHangMan")
		{
			Application.LoadLevel("House");
		}

	}

	#region punstuff

	/// <summary>
	/// Calls for any other remote ID are ignored. A code of -2 means the other side lost, so this
	/// side wins. A code of 1 means the other side finished the word, so this side loses with lives
	/// set to 0. Codes -1 and 0 return the turn, and -1 also drains the guest bar.
	/// </summary>
	public void SendChangeTurn(int remoteUserPunID, int guestHealthChange)
	{
		if(remoteUserPunID != remotePunID)
			return;
		
		switch (guestHealthChange)
		{
		case -2:
			FinalResult = 1;
			Invoke("InvokeReward", 1f);
			break;
		case -1:
			HealthGuest.LooseHealth();
			SetInterface(true);
			break;
		case 0:
			SetInterface(true);
			break;
		case 1:
			lives = 0;
			FinalResult = -1;
			Invoke("InvokeReward", 1f);
			break;
		}
		
	}

	/// <summary>
	/// Once the end screen is active it stays up, so a peer leaving after the round does not hide
	/// the result; the default ID of -1 matches only while remotePunID is still -1.
	/// </summary>
	public void ShowErrorScreen(int remoteUserPunID = -1)
	{
		if(GameScreen != null && EndScreen != null && StartScreen != null && ErrorScreen != null && remoteUserPunID == remotePunID)
		{
			if(EndScreen.GetActive() == true)
			{
				return;
			}
			EndScreen.SetActive(false);
			StartScreen.SetActive(false);
			GameScreen.SetActive(false);
			ErrorScreen.SetActive(true);
		}
	}

	public void SetInterface(bool myTurn)
	{
		if (myTurn)
		{
			Keyboard.SetActive(true);
			YourTurnMessage.SetActive(true);
			WaitTurnMessage.SetActive(false);
		}
		else
		{
			Keyboard.SetActive(false);
			YourTurnMessage.SetActive(false);
			WaitTurnMessage.SetActive(true);
		}
	}

	#endregion

	public void Message(int remoteUserPunID, string messageKey, object messageValue)
	{
		if(remoteUserPunID != remotePunID)
			return;

		switch(messageKey)
		{
		}	
	}

	/// <summary>
	/// Picks one dictionary under dictionariesPath and then one word inside it; integer
	/// Random.Range excludes its upper bound, so each index stays within Length and Count.
	/// </summary>
	public MiniGameHangManWord GetChallengeMultiplayer()
	{
		MiniGameHangManWords[] arrDictionaries = Resources.LoadAll<MiniGameHangManWords>(dictionariesPath);

		if (arrDictionaries == null)
		{
			Debug.LogWarning("Can't load dictionaries list HANGMAN - ERROR");
			return null;
		}
		int num = arrDictionaries.Length;
		int rID = UnityEngine.Random.Range(0, num);
		
		int n = UnityEngine.Random.Range(0, arrDictionaries[rID].words.Count);
		MiniGameHangManWord hw = arrDictionaries[rID].words[n];

		return hw;
	}

}
