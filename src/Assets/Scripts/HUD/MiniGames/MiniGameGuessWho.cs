/*
 * Runs a Guess Who round: the player asks yes/no questions about a hidden character, discards
 * cards, and finally names the last card left. A Set...Game call must come first to choose the
 * mode and the game-info asset path. StartGame then fills the question and character grids from
 * that asset; in multiplayer it first shows a selection grid where each side picks the character
 * the other must guess. Each question runs QuestionSelected, ShowAnswer and NextTurn, which costs
 * a life and in multiplayer passes the turn through the PUNAvatar. Resolve compares the last kept
 * card with the hidden ID and hands the result and remaining lives to the end screen.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniGameGuessWho : MonoBehaviour
{
	public string routePath = "Minigames/GuessWho/GameInfo/";
	/// <summary>
	/// Remaining lives: NextTurn removes one per question and a wrong Resolve sets it to zero. The
	/// final count becomes the hearts shown and scored on the end screen.
	/// </summary>
	private int lives = 6;
	private CharInfo unknownCharacter;
	/// <summary>
	/// ID of the hidden character. It stays -1 until a mode sets it: random in single player, the
	/// opponent's pick in multiplayer.
	/// </summary>
	private int CharacterID = -1; //character ID of challenge

	//Structures
	public MiniGameGuessWhoGameInfo Gameinfo;

	public HealthBarManager HealthPlayer;
	public HealthBarManager HealthGuest;
	public GameObject PortraitPlayer;
	public GameObject PortraitGuest;

	public UILabel QuestionAsked;
	public UIGrid CharactersGrid;
	public UIGrid QuestionsGrid;
	public UIGrid CharactersSelectionGrid;
	public UILabel QuestionsTitle;
	public GameObject Answer;
	public GameObject NextTurnButton;
	public GameObject ResolveButton;

	public GameObject MultiplayerSelectionCharactersGrid;
	public GameObject MultiplayerSelectionWaitMessageSelection;


	/// <summary>
	/// Cards the player still keeps. StartGame or StartMultiplayer fill it with every card, and
	/// CharacterDiscarted removes or re-adds them.
	/// </summary>
	private List<GameObject> CharactersList;
	/// <summary>
	/// Holds the last answer between QuestionSelected and the delayed ShowAnswerInvoke.
	/// </summary>
	private bool QuestionResult;
	/// <summary>
	/// 1 for a correct guess, -1 for a wrong one; sent to the remote side and to the end screen.
	/// </summary>
	private int FinalResult;

	public GameObject StartScreen;
	public GameObject GameScreen;
	public GameObject EndScreen;
	public GameObject ErrorScreen;
	public GameObject SelectionScreen;
	public GameObject WaitTurnMessage;

	//connection components
	private GameObject listener;

	private bool multiplayer;
	private bool imHost = true;
	private PUNAvatar punAvatar;
	/// <summary>
	/// PUN ID of the opponent; incoming messages carrying a different ID are ignored.
	/// </summary>
	private int remotePunID;

	//Guest Components
	private List<int> GuestAppareanceSet;
	private Gender GuestGender;
	/// <summary>
	/// Handshake flags: the match starts only after this side has sent its pick and received the
	/// opponent's, in either order.
	/// </summary>
	private bool SentCharacterID = false;
	private bool ReceivedCharacterID = false;

	/// <summary>
	/// Loads every game-info asset under originpath and returns the path of one chosen at random,
	/// ready for the Set...Game methods. The folder must hold at least one asset, since an empty
	/// array has no index 0.
	/// </summary>
	public string GetRandomGuessWhoChallenge(string originpath)
	{
		MiniGameGuessWhoGameInfo[] guessWhoGames = Resources.LoadAll<MiniGameGuessWhoGameInfo>(originpath);
		int randomID = UnityEngine.Random.Range(0, guessWhoGames.Length );
		return originpath + "/" + guessWhoGames[randomID].name;
	}

	/// <summary>
	/// Stores the opponent link and the guest appearance for later use. It does not change screens,
	/// so StartGame must follow to show the selection grid.
	/// </summary>
	public void SetMutiplayerGuessWhoGame(string GameInfoPath, List<int> appareanceSet, Gender gender, bool host, PUNAvatar remotePun, int remotePunID)
	{
		CharactersList = new List<GameObject>();

		punAvatar = remotePun;
		this.remotePunID = remotePunID;
		
		//Guest Components
		GuestAppareanceSet = appareanceSet;
		GuestGender = gender;

		imHost = host;
		multiplayer = true;
		routePath = GameInfoPath;
	}

	public void SetSingleplayerGuessWhoGame(string GameInfoPath)
	{
		CharactersList = new List<GameObject>();
		multiplayer = false;
		routePath = GameInfoPath;
		HealthGuest.gameObject.SetActive(false);
		PortraitGuest.SetActive(false);
		StartScreen.SetActive(true);
		SelectionScreen.SetActive(false);
		GameScreen.SetActive(false);
		EndScreen.SetActive(false);
		ErrorScreen.SetActive(false);
		// Random.Range with ints excludes the upper bound, so the hidden ID is 0 to 19. It must
		// match a CharInfo.ID on the grid for unknownCharacter to be found.
		CharacterID = UnityEngine.Random.Range(0, 20);
	}

	#region listener
	public void SetListener(GameObject listener)
	{
		this.listener = listener;
	}

	#endregion

	#region Interface
	/// <summary>
	/// Shows the question list on this side's turn and the wait message otherwise.
	/// </summary>
	public void SetInterface(bool myTurn)
	{
		if (myTurn)
		{
			QuestionsTitle.gameObject.SetActive (true);
			QuestionsGrid.gameObject.SetActive(true);
			WaitTurnMessage.SetActive(false);
		}
		else
		{
			QuestionsTitle.gameObject.SetActive (false);
			QuestionsGrid.gameObject.SetActive(false);
			WaitTurnMessage.SetActive(true);
		}
	}


	/// <summary>
	/// Called when a card is toggled. With exactly one card left, the Resolve button replaces Next
	/// Turn: discarding the second-to-last card leaves Count 1. Re-adding a card brings Next Turn
	/// back.
	/// </summary>
	public void CharacterDiscarted(GameObject ob,bool discarted)
	{
		if(discarted)
		{
			CharactersList.Remove(ob);
		}
		else
		{
			CharactersList.Add(ob);
		}

		if(CharactersList.Count==1)
		{
			ResolveButton.SetActive(true);
			NextTurnButton.SetActive(false);
		}
		else
		{
			ResolveButton.SetActive(false);
			NextTurnButton.SetActive(true);
		}
	}

	/// <summary>
	/// Answers a question by checking the hidden character's property at index propertyID against
	/// propertyValue. For example, propertyID 2 with value 1 is a yes only when GetProperties()[2]
	/// is 1.
	/// </summary>
	public void QuestionSelected(GameObject QuestionButton)
	{
		QuestionEntry n = QuestionButton.GetComponent<QuestionEntry>();
		if(!n)
		{
			Debug.LogError("ERROR-Invalid question");
			return;
		}
		QuestionAsked.text = n.questionText;
		int ID = n.QuestionID;
		int property = n.propertyID;
		int value = n.propertyValue;
		int[] propValues = unknownCharacter.GetProperties();
		if(propValues.Length>property)
		{
			if(propValues[property]==value)
			{
				QuestionResult = true;
			}
			else
			{
				QuestionResult = false;
			}
		}
		else
		{
			Debug.LogError("ERROR-Invalid Game Data");
		}
		n.MarkAsAsked(QuestionResult);
		//Hide questions and show question selected
		QuestionsGrid.gameObject.SetActive(false);
		QuestionsTitle.gameObject.SetActive (false);
		QuestionAsked.gameObject.SetActive(true);
		// The answer appears after a one-second delay. Invoke looks the method up by name, so
		// renaming ShowAnswerInvoke breaks it.
		Invoke("ShowAnswerInvoke", 1f);
	}

	/// <summary>
	/// Parameterless wrapper so Invoke can call ShowAnswer with the stored result.
	/// </summary>
	public void ShowAnswerInvoke()
	{
		ShowAnswer(QuestionResult);
	}

	public void ShowAnswer(bool result)
	{
		Transform tfyes = Answer.transform.FindChild("Yes");
		Transform tfno = Answer.transform.FindChild("No");
		if(result)
		{
			tfyes.gameObject.SetActive(true);
			tfno.gameObject.SetActive(false);
		}
		else
		{
			tfyes.gameObject.SetActive(false);
			tfno.gameObject.SetActive(true);
		}
		Answer.SetActive(true);
		// Cards become clickable only while an answer is shown, so discards always follow a
		// question.
		CharInfo[] objects =CharactersGrid.GetComponentsInChildren<CharInfo>();
		foreach (var item in objects) {
			item.GetComponent<CharInfo>().Interactive(true);
		}
		NextTurnButton.SetActive(true);
	}

	/// <summary>
	/// Ends a question round by costing one life and locking the cards again. It then either hands
	/// the turn to the opponent with code 0 or reopens the question list in single player.
	/// </summary>
	public void NextTurn()
	{
		HealthPlayer.LooseHealth();
		lives--;
		QuestionAsked.gameObject.SetActive(false);
		Answer.SetActive(false);
		NextTurnButton.SetActive(false);
		CharInfo[] objects =CharactersGrid.GetComponentsInChildren<CharInfo>();
		foreach (var item in objects) {
			item.GetComponent<CharInfo>().Interactive(false);
		}

		if(multiplayer)
		{
			int health = 0;
			SetInterface(false);
			// Code 0 means an ordinary turn change; the receiving side handles it in
			// SendChangeTurn.
			punAvatar.ChangeTurnGuessWho(remotePunID, health);
		}
		else
		{
			QuestionsGrid.gameObject.SetActive(true);
			QuestionsTitle.gameObject.SetActive (true);
		}
	}

	public void Resolve()
	{
		//Hide Character selection and questions
		QuestionsGrid.gameObject.SetActive(false);
		QuestionsTitle.gameObject.SetActive (false);

		QuestionAsked.gameObject.SetActive(false);
		// Only the first kept card is checked; the one-card rule behind the Resolve button makes
		// it the last one.
		if(CharacterID == CharactersList[0].GetComponent<CharInfo>().ID)
		{
			//disable characters
			CharInfo[] objects =CharactersGrid.GetComponentsInChildren<CharInfo>();
			foreach (var item in objects) {
				item.GetComponent<CharInfo>().Interactive(false);
			}
			FinalResult = 1;
		}
		else
		{
			lives = 0;
			FinalResult = -1;
		}

		if(multiplayer)
		{
			punAvatar.ChangeTurnGuessWho(remotePunID, FinalResult);
		}
		// Invoke calls by name after half a second, so the end screen appears only then.
		Invoke ("InvokeReward", .5f);
	}

	public void InvokeReward()
	{
		// 500 experience is granted whatever the outcome.
		User.AddExperience(500 , true);
		RewardScreen(FinalResult, lives);
	}

	public void RewardScreen(int result , int hearths)
	{
		if (GameScreen != null && EndScreen != null)
		{
			EndScreen.SetActive(true);
			GameScreen.SetActive(false);
			// Uses the hangman end screen: result 1 or -1 picks win or lose, and hearths sets the
			// score.
			EndScreen.GetComponent<MiniGameHangManEnd>().Initialize(result, hearths);
		}
	}

	/// <summary>
	/// Tells the opponent first and notifies the listener only in single player, then destroys this
	/// object. When the game runs in its own scene, it goes back to the House scene.
	/// </summary>
	public void ExitGame()
	{		
		if(punAvatar!=null)
		{
			punAvatar.ExitGuessWho(remotePunID);
		}
		
		if(!multiplayer && listener != null)
		{
			listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
		}
		
		DestroyImmediate(this.gameObject);
		
		if(Application.loadedLevelName == "MiniGameGuessWho")
		{
			Application.LoadLevel("House");
		}
	}

	public void StartGame()
	{
		if (!multiplayer)
		{
			StartScreen.SetActive(false);
			SelectionScreen.SetActive(false);
			GameScreen.SetActive(true);
			EndScreen.SetActive(false);
			ErrorScreen.SetActive(false);
			PortraitPlayer.SetActive(true);
			HealthPlayer.gameObject.SetActive(true);
			PortraitGuest.SetActive(false);
			HealthGuest.gameObject.SetActive(false);
			SetInterface(true);
			PortraitPlayer.GetComponent<PortraitManager>().SetAppareance( User.GetAppareanceSet() , User.GetGender(), "HUD");
			
			//load gameinfo
			Gameinfo = Resources.Load<MiniGameGuessWhoGameInfo>(routePath);
			if(Gameinfo == null)
			{
				Debug.LogError("Gameinfo es nulo");
			}
			// Entries are numbered from 1 in hierarchy order, inactive ones included, and take
			// question i from the asset. The asset therefore needs at least as many questions as
			// the grid has entries.
			QuestionEntry[] objects = QuestionsGrid.GetComponentsInChildren<QuestionEntry>(true);
			for(int i=0;i<objects.Length;i++)
			{
				objects[i].QuestionID = i+1;
				objects[i].gameObject.GetComponent<QuestionEntry>().SetQuestionText(Gameinfo.Questions[i].question);
				objects[i].gameObject.GetComponent<QuestionEntry>().SetQuestionParameters(Gameinfo.Questions[i].propertyID,Gameinfo.Questions[i].propertyValue);
				objects[i].gameObject.GetComponent<QuestionEntry>().Refresh();
			}
			
			// Card i gets the asset's card i sprite and properties. The hidden card is then found
			// by ID in the same pass that fills CharactersList.
			CharInfo[] objects2 = CharactersGrid.GetComponentsInChildren<CharInfo>(true);
			
			for(int i=0;i<objects2.Length;i++)
			{
				Sprite sp = Resources.Load<Sprite>(Gameinfo.cards[i].spritepath);
				objects2[i].SetProperties(Gameinfo.cards[i].propertyValuesArray, sp);
				objects2[i].Refresh();
			}
			foreach (var item in objects2) {
				if(item.ID == CharacterID)
				{
					unknownCharacter = item;
				}
				CharactersList.Add(item.gameObject);
				// Cards stay locked until the first answer is shown.
				item.GetComponent<CharInfo>().Interactive(false);
			}
			Answer.SetActive(false);
		}
		else
		{
			StartScreen.SetActive(false);
			// Multiplayer first shows the selection grid, filled from the same asset, where this
			// side picks the character the opponent has to guess.
			SelectionScreen.SetActive(true);
			GameScreen.SetActive(false);
			EndScreen.SetActive(false);
			ErrorScreen.SetActive(false);
			Gameinfo = Resources.Load<MiniGameGuessWhoGameInfo>(routePath);
			if(Gameinfo!=null)
			{
				CharInfo[] objects2 = CharactersSelectionGrid.GetComponentsInChildren<CharInfo>(true);
				for (int i = 0; i < objects2.Length; i++)
				{
					Sprite sp = Resources.Load<Sprite>(Gameinfo.cards[i].spritepath);
					objects2[i].SetProperties(Gameinfo.cards[i].propertyValuesArray, sp);
					objects2[i].Refresh();
				}
			}
			else
			{
				Debug.Log("gameinfo es nulo");
			}
		}
		
	}

	/// <summary>
	/// Applies the opponent's turn code. -1 (opponent guessed wrong) shows a win with this side's
	/// lives, and 1 (opponent guessed right) shows a loss with zero hearts. 0 removes a guest heart
	/// and gives this side the turn.
	/// </summary>
	public void SendChangeTurn(int remoteUserPunID, int guestHealthChange)
	{
		if(multiplayer && remoteUserPunID == remotePunID)
		{
			switch (guestHealthChange)
			{
				case -1:
					RewardScreen(1, lives);
					break;
				case 0:
					HealthGuest.LooseHealth();
					SetInterface(true);
					break;
				case 1:
					RewardScreen(-1,0);
					break;
			}
		}
	}

	/// <summary>
	/// Switches to the error screen only for the matching opponent ID; with the default -1, that
	/// needs remotePunID to be -1.
	/// </summary>
	public void ShowErrorScreen(int remoteUserPunID = -1)
	{
		if(GameScreen != null && EndScreen != null && StartScreen != null && ErrorScreen != null && remoteUserPunID == remotePunID)
		{
			// A finished game keeps its end screen instead of being replaced by the error screen.
			if(EndScreen.GetActive() == true)
			{
				return;
			}
			EndScreen.SetActive(false);
			StartScreen.SetActive(false);
			GameScreen.SetActive(false);
			SelectionScreen.SetActive(false);
			ErrorScreen.SetActive(true);
		}
	}

	#endregion

	/// <summary>
	/// Sends this side's pick to the opponent and shows the wait message. The match starts here if
	/// the opponent's pick has already arrived.
	/// </summary>
	public void SendCharacterChallenge(int characterSelectedID)
	{
		punAvatar.SetSelectedCharacterGuessWho(remotePunID, characterSelectedID);

		SentCharacterID = true;

		MultiplayerSelectionCharactersGrid.SetActive(false);
		MultiplayerSelectionWaitMessageSelection.SetActive(true);

		if(SentCharacterID && ReceivedCharacterID)
		{
			StartMultiplayer();
		}
	}

	/// <summary>
	/// Stores the opponent's pick as the character this side must guess.
	/// </summary>
	public void SetSelectedCharacter(int remoteUserPunID, int selectedCharacter)
	{
		if(remoteUserPunID != remotePunID)
			return;

		CharacterID = selectedCharacter;
		ReceivedCharacterID = true;
		
		if(SentCharacterID && ReceivedCharacterID)
		{
			StartMultiplayer();
		}
	}

	/// <summary>
	/// Builds the game screen like single-player StartGame, adding the guest portrait and health
	/// bar; the host asks first.
	/// </summary>
	public void StartMultiplayer()
	{
		if (GameScreen != null && StartScreen != null && EndScreen != null)
		{
			StartScreen.SetActive(false);
			SelectionScreen.SetActive(false);
			GameScreen.SetActive(true);
			EndScreen.SetActive(false);
			ErrorScreen.SetActive(false);
			
			PortraitGuest.SetActive(true);
			PortraitPlayer.SetActive(true);
			HealthGuest.gameObject.SetActive(true);
			HealthPlayer.gameObject.SetActive(true);
			
			PortraitPlayer.GetComponent<PortraitManager>().SetAppareance( User.GetAppareanceSet() , User.GetGender(), "HUD");
			
			PortraitGuest.SetActive(true);
			PortraitGuest.GetComponent<PortraitManager>().SetAppareance( GuestAppareanceSet , GuestGender, "HUD");
			
			if(imHost)
			{
				SetInterface(true);
			}
			else
			{
				SetInterface(false);
			}
			
			Gameinfo = Resources.Load<MiniGameGuessWhoGameInfo>(routePath);
			
			QuestionEntry[] objects = QuestionsGrid.GetComponentsInChildren<QuestionEntry>(true);
			for(int i=0;i<objects.Length;i++)
			{
				objects[i].QuestionID = i+1;
				
				objects[i].gameObject.GetComponent<QuestionEntry>().SetQuestionText(Gameinfo.Questions[i].question);
				objects[i].gameObject.GetComponent<QuestionEntry>().SetQuestionParameters(Gameinfo.Questions[i].propertyID,Gameinfo.Questions[i].propertyValue);
				objects[i].gameObject.GetComponent<QuestionEntry>().Refresh();
			}
			
			CharInfo[] objects2 = CharactersGrid.GetComponentsInChildren<CharInfo>(true);
			
			for(int i=0;i<objects2.Length;i++)
			{
				Sprite sp = Resources.Load<Sprite>(Gameinfo.cards[i].spritepath);
				objects2[i].SetProperties(Gameinfo.cards[i].propertyValuesArray , sp);
				objects2[i].Refresh();
			}
			foreach (var item in objects2) {
				if(item.ID == CharacterID)
				{
					unknownCharacter = item;
				}
				CharactersList.Add(item.gameObject);
				item.GetComponent<CharInfo>().Interactive(false);
			}
			Answer.SetActive(false);
		}
	}
}
