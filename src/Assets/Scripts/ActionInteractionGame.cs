/*
 * Shows a game prompt panel above a world object and, when pressed, opens one of three mini-games.
 * Init must run before PressButton because it stores the listener, game id, game data and the
 * "Panel" parent that PressButton uses. PressButton creates the chosen mini-game under that parent
 * and registers this object as its listener. It then hides and disables this button and every
 * active game, food shop and tourism interaction button. OnFinish turns all of those buttons back
 * on.
 */
using UnityEngine;

/// <summary>
/// ActionInteractionGame
/// Creates a Panel to start a game.
/// </summary>
public class ActionInteractionGame : MonoBehaviour 
{
	public MiniGameHangManWords HangmanWordDic;
	
    private GameObject listener = null;
    private Vector3 toPosition;
    private float lastZoom;
    private Vector3 lastPan;
    private int CorrectCheck;
	private GameObject panel;
	private int game;
	private string gameInfo;

    public void Init(GameObject listener, GameObject obj, int game, string gameInfo)
    {

        CorrectCheck = 0;
		this.listener = listener;
		this.game = game;
		this.gameInfo = gameInfo;
        // The panel is anchored to the top of the target object, raised 0.24 units on Y.
        gameObject.GetComponent<AttachPanelToObject>().Init(obj.transform, AttachPanelToObject.AnchorPointOptions.top, new Vector3(0f, 0.24f, 0f));

		// GameObject.Find returns the first active object named "Panel", or null if there is none,
		// in which case the next line throws.
		panel = GameObject.Find("Panel");
        this.transform.parent = panel.transform;
        // Assigning transform.parent keeps the world scale, which changes the local scale, so it
        // is reset to 1 here.
        this.transform.localScale = new Vector3(1, 1, 1);

        AudioManager.Instance.PlayFX("fx_pop", 0.8f);
		NGUITools.SetActive(gameObject, true);
    }

    public void PressButton() 
	{
        AudioManager.Instance.PlayFX("fx_button", 0.8f);

		// Game 1 passes gameInfo to Guess Who, game 2 treats gameInfo as a Resources path to a
		// word list, and game 3 uses no data. Any other id logs an error and returns before the
		// buttons are disabled.
		switch (game)
		{
		case 1:
			GameObject guessWho = NGUITools.AddChild(panel, Resources.Load<GameObject>("Prefabs/MiniGames/Complete/MiniGame_GuessWho"));
			guessWho.GetComponent<MiniGameGuessWho>().SetSingleplayerGuessWhoGame(gameInfo);
			guessWho.GetComponent<MiniGameGuessWho>().SetListener(this.gameObject);
			break;
		case 2:
			GameObject hangman = NGUITools.AddChild(panel, Resources.Load<GameObject>("Prefabs/MiniGames/Complete/MiniGame_HangMan"));
			MiniGameHangManWords words = Resources.Load<MiniGameHangManWords>(gameInfo);
			if (words != null)
			{
				// The integer Random.Range excludes its upper bound, so with 5 words wordPos falls
				// in 0 to 4.
				int wordPos = Random.Range(0, words.words.Count);
				string word = words.words[wordPos].word;
				string definition = words.words[wordPos].definition;
				hangman.GetComponent<MiniGameHangMan>().Init(word, definition, false, null, Gender.MALE, true, null, -1, 6);
				hangman.GetComponent<MiniGameHangMan>().SetListener(this.gameObject);
			}
			else
			{
				// If the word list fails to load, the new hangman object is removed and the method
				// returns, so the buttons stay enabled.
				Destroy(hangman);
				return;
			}
			break;
		case 3:
			GameObject fortuneWheel = NGUITools.AddChild(panel, Resources.Load<GameObject>("Prefabs/MiniGames/Complete/MiniGame_Gambling"));
			fortuneWheel.GetComponent<MiniGameFortuneWheel>().Init(this.gameObject);
			break;
		default:
			Debug.LogError("Bad game ID");
			return;
		}

        EnableButton(this, false); 

        // FindObjectsOfType returns this component again, so this button is switched off twice.
        ActionInteractionGame[] actionInteractions = FindObjectsOfType<ActionInteractionGame>();
        foreach (ActionInteractionGame interaction in actionInteractions)
        {
            EnableButton(interaction, false);
        }

        ActionInteractionFoodShop[] aInteractionsShop = FindObjectsOfType<ActionInteractionFoodShop>();
        foreach (ActionInteractionFoodShop aInteractionShop in aInteractionsShop)
        {
            EnableButton(aInteractionShop, false);
        }

        ActionInteractionTourism[] aInteractionsT = FindObjectsOfType<ActionInteractionTourism>();
        foreach (ActionInteractionTourism aInteractionT in aInteractionsT)
        {
            EnableButton(aInteractionT, false);
        }
	}

	public void OnFinish()
	{
		// This undoes PressButton by switching the same four groups of buttons back on.
		EnableButton(this);

		ActionInteractionGame[] actionInteractions = FindObjectsOfType<ActionInteractionGame>();
		foreach (ActionInteractionGame interaction in actionInteractions)
		{
			EnableButton(interaction);
		}

		ActionInteractionFoodShop[] aInteractionsShop = FindObjectsOfType<ActionInteractionFoodShop>();
		foreach (ActionInteractionFoodShop aInteractionShop in aInteractionsShop)
		{
			EnableButton(aInteractionShop);
		}

        ActionInteractionTourism[] aInteractionsT = FindObjectsOfType<ActionInteractionTourism>();
        foreach (ActionInteractionTourism aInteractionT in aInteractionsT)
        {
            EnableButton(aInteractionT);
        }
	}
	/// <summary>
	/// Sets the target's own UISprite and BoxCollider, and every UISprite below it, to op. The true
	/// argument also includes sprites on inactive children. The target must have both components,
	/// or the first assignment throws.
	/// </summary>
	private void EnableButton(MonoBehaviour target, bool op = true)
	{
		UISprite uiSprite = target.GetComponent<UISprite>();
		UISprite[] uiSprites = target.GetComponentsInChildren<UISprite>(true);
		BoxCollider uiCollider = target.GetComponent<BoxCollider>();
		uiSprite.enabled = op;
		uiCollider.enabled = op;
		foreach (UISprite uiS in uiSprites) 
		{
			uiS.enabled = op;
		}
	}
}
