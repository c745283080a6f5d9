/*
 * Runs a coffee-shop serving game. Start fills the NPC and food tables and requests the shop
 * layout. On success InitGame builds the tile map, spawns NPCs and foods into inactive pools and
 * shows an intro popup whose "intro" token starts the RUN state. While running, Update pairs a
 * random idle NPC with a random idle food at shrinking intervals, and ClickOnFood and FailNPC
 * return served or failed pairs to the pools. The game ends on the first fail or once every NPC
 * holds an order, and FinishGame then grants a reward based on the success count.
 */
using UnityEngine;
using System.Collections.Generic;

public class MiniGame : MonoBehaviour 
{
	public GameObject gamePoints_prefab;
	public GameObject prefab_speech;
	public GameObject reward_prefab;

	// DATA
	Dictionary<string, int[]> init_npcs = new Dictionary<string, int[]>();
	Dictionary<string, int[]> init_foods = new Dictionary<string, int[]>();
	List<GameObject> npcs = new List<GameObject>();
	List<GameObject> foods = new List<GameObject>();
	List<GameNPC> activeNPCs = new List<GameNPC>();
	List<GameNPC> inactiveNPCs = new List<GameNPC>();
	List<string> activeFoods = new List<string>();
	List<string> inactiveFoods = new List<string>();
	/// <summary>
	/// Indexed by the last value of an NPC row; each entry is the appearance list given to that
	/// character.
	/// </summary>
	List<int>[] appearanceList;
	
	// GAME
	public int gamestate = GameState.NOTINIT;
	float time_total = 120f;
	float time_to_answer = 5f;
	float time_next;
	float time_to_next = 3f;
	int max_food;
	int max_npcs;
	int fails;
	int sucesses;
	bool tutorialMode;
	
	void Start ()
	{
		AudioManager.Instance.PlayMusic("music_coffeeshop", 0.2f);
		AudioManager.Instance.PlayAmbient("ambient_coffeeshop", 0.3f);

		appearanceList = new List<int>[5];
		appearanceList[0] = new List<int>(new int[]{13,37,56,61,47,51});
		appearanceList[1] = new List<int>(new int[]{37, 56, 22, 61});
		appearanceList[2] = new List<int>(new int[]{109, 112, 46, 29, 56, 35});
		appearanceList[3] = new List<int>(new int[]{37, 61, 20, 107, 48, 70});
		appearanceList[4] = new List<int>(new int[]{56, 116, 108, 46, 33, 29});
		
		Utils.setLoading(false);
		Utils.setCurtain(false);
		
		// DATA
		init_npcs.Add("npc_01", new int[] { 0, 0, 0, 22, 21, 0, 0 }); 
		init_npcs.Add("npc_02", new int[] { 0, 0, 0, 26, 21, 0, 1 }); 
		init_npcs.Add("npc_03", new int[] { 1, 0, 0, 30, 21, 0, 2 });
		init_npcs.Add("npc_04", new int[] { 0, 0, 0, 34, 21, 0, 3 });
		init_npcs.Add("npc_05", new int[] { 1, 0, 0, 38, 21, 0, 4 });

		init_foods.Add("comida china", new int[] { 83, 0, 0, 25, 14, 3, 0, });
		init_foods.Add("ensaladilla", new int[] { 86, 0, 0, 27, 14, 3, 0, });
		init_foods.Add("pizza", new int[] { 89, 0, 0, 29, 14, 3, 0 });
		init_foods.Add("arroz", new int[] { 32, 0, 0, 31, 14, 3, 0 });
		init_foods.Add("croasan", new int[] { 34, 0, 0, 33, 14, 3, 0 });
		init_foods.Add("pasta", new int[] { 35, 0, 0, 35, 14, 3, 0 });
		init_foods.Add("tortilla", new int[] { 40, 0, 0, 37, 14, 3, 0 });
		init_foods.Add("calamares", new int[] { 81, 0, 0, 39, 14, 3, 0 });  

		max_food = init_foods.Count;
		max_npcs = init_npcs.Count;

		// OnEnable runs before Start, so the house handlers are already subscribed when this
		// request is sent.
		Server.GetHouse("coffeeshop");
	}
	
	void Update()
	{
		if(gamestate != GameState.FINISH)
		{
			// COMPROBAR FINAL DEL JUEGO
			if(fails > 0)
			{
				// A single wrong click or failed NPC ends the game.
				FinishGame();
				gamestate = GameState.FINISH;
				return;
			}
			
			// COMPROBAR LOGICA DEL JUEGO
			if(gamestate == GameState.RUN)
			{
				// With 5 NPCs and 8 foods, at most 4 foods are taken when a new order is made, so
				// inactiveFoods is never empty here.
				if(activeNPCs.Count < max_npcs)
				{
					if(time_next < Time.time)
					{
						Utils.Shuffle(inactiveFoods);
						string food = inactiveFoods[0];
						inactiveFoods.Remove(food);
						activeFoods.Add(food);

						Utils.Shuffle(inactiveNPCs);
						GameNPC npc = inactiveNPCs[0];
						inactiveNPCs.Remove(npc);
						activeNPCs.Add(npc);

						npc.UpdateSpeech(food);

						// Each order cuts the delay by 10%: 3 s becomes 2.7 s, then 2.43 s.
						time_to_next -= time_to_next * 0.1f;
						
						time_next = Time.time + time_to_next;
					}
				}
				else
				{
					// Every NPC waiting at once also ends the game.
					FinishGame();
					gamestate = GameState.FINISH;
				}
			}
		}
	}
	
	// EVENTOS
	void OnEnable()
	{
		Server.getHouseSuccess += OnGetCoffeeShopSuccess;
		Server.getHouseFailed += OnGetCoffeeShopFailed;
	}
	
	void OnDisable()
	{
		Server.getHouseSuccess -= OnGetCoffeeShopSuccess;
		Server.getHouseFailed -= OnGetCoffeeShopFailed;
	}
	
	void OnGetCoffeeShopSuccess(string result)
	{
		InitGame(result);
	}
	
	void OnGetCoffeeShopFailed(int errorcode, string error)
	{
		// Uses the "finish" token, so onNo treats this like the end of a game.
		ShowPopup("Mini Juego", "No se ha podido cargar la cafetería", "finish");
	}
	
	private void InitGame(string result)
	{
		// CARGAR MAPA DE TILES
		SceneManager.Instance.SetTileMap(result, true);

		// AÑADIR PERSONAJES
		CreateObjects(init_npcs, "character");

		// AÑADIR COMIDA
		CreateObjects(init_foods, "furniture");
		
		// MOSTRAR POPUP INTRO
		ShowPopup("Mini Juego", "Selecciona el plato que te pidan los clientes", "intro");
	}
	
	private void FinishGame()
	{
		GameObject panel = GameObject.Find("Panel");
		GameObject rewardPopup = (GameObject)Instantiate(reward_prefab);
		rewardPopup.transform.parent = panel.transform;
		rewardPopup.transform.localPosition = Vector3.one;
		rewardPopup.transform.localScale = Vector3.one;
		NGUITools.SetActive(rewardPopup, true);
		int reward = 0;

		// Reward tiers: 0 to 2 successes give 0, 3 to 5 give 1, 6 to 8 give 2, and 9 or more give
		// 3. For example, 7 successes give 2.
		if(sucesses >= 3 && sucesses <=5)
			reward = 1;
		else if (sucesses>=6 && sucesses <=8)
			reward = 2;
		else if (sucesses >= 9)
			reward = 3;

		User.SetCarrerOvertimeValue(reward);

		rewardPopup.GetComponent<GameReward>().Init(gameObject, reward, "Juego Finalizado", "Has servido correctamente " + sucesses + " platos.");
	}

	public void FinishGameAndReturnToWork()
	{
		// Tutorial runs hand control back to the TutorialGuide object instead of loading the Work
		// scene.
		if(tutorialMode)
		{
			Utils.setCurtain(true);
			GameObject guide = GameObject.Find("TutorialGuide");
			guide.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
		}
		else
		{
			Utils.setLoading(true);
			Application.LoadLevel("Work");
		}
	}

	private void CreateObjects(Dictionary<string, int[]> objectData, string objectType)
	{
		string worldLayer = "Furniture";
		string layer = objectType;
		bool fadein = false;
		bool flash = false;
		
		foreach( KeyValuePair<string, int[] > d in objectData ) 
		{
			// Each row holds atlas X, atlas Y, atlas number, iso cell X and Y, draw order, then an
			// appearance index that only characters use.
			string name = d.Key;
			int atlasPositionX = d.Value[0];
			int atlasPositionY = d.Value[1];
			int atlasNum = d.Value[2];
			// The cell goes through IsoCellToWorldZ with the draw order and back through
			// WorldToISOCell before the tile is placed.
			Vector3 vector = Utils.IsoCellToWorldZ(new int[] { d.Value[3], d.Value[4] }, d.Value[5]);
			int order = d.Value[5];
			// EXTRA DATA
			int idApp = d.Value[6];
			int[] cell = Utils.WorldToISOCell(vector);
			
			GameObject newObject = SceneManager.Instance.AddTileToLayer(layer, atlasNum, atlasPositionX, atlasPositionY, cell[0], cell[1], order, worldLayer, fadein, flash);
			// Rows whose tile could not be added are skipped.
			if(newObject != null)
			{
				newObject.name = name;
				if(objectType == "character")
				{
					newObject.GetComponentInChildren<CharacterAppareance>().SetPlayerAppareance(appearanceList[idApp]);
					npcs.Add(newObject);
					GameObject sp = (GameObject)Instantiate(prefab_speech);
					// Each NPC gets a speech object initialized with this game, its character and
					// the 5 s answer time; the pools hold that speech object's GameNPC.
					sp.GetComponent<GameNPC>().Init(gameObject, newObject, time_to_answer);
					
					inactiveNPCs.Add(sp.GetComponent<GameNPC>());

				}
				else if(objectType == "furniture")
				{
					foods.Add(newObject);
					GameFood comp = newObject.AddComponent<GameFood>();
					comp.Init(gameObject);
					
					// The food pools hold names, so orders are matched by the GameObject name set
					// above.
					inactiveFoods.Add(newObject.name);
				}
			}
		}
	}

	private void ShowPopup(string title, string message, string token)
	{
		Utils.showPopUp(gameObject,"Panel",token,title,message,false,string.Empty,false,string.Empty,true,false,string.Empty,string.Empty,false,true,Utils.PopUpAlign.CENTER);
	}

	public void onNo(string token)
	{
		if(token == "intro")
		{
			Debug.Log("Comenzando MiniJuego");
			gamestate = GameState.RUN;
			// The first order comes time_to_next (3 s) after onNo handles the intro token.
			time_next = Time.time + time_to_next;
		}
		else if(token == "finish")
		{
			if(tutorialMode)
			{
				Utils.setCurtain(true);
				GameObject guide = GameObject.Find("TutorialGuide");
				guide.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
			}
			else
			{
				Application.LoadLevel("Work");
			}
		}
	}

	public void onYes(string token)
	{
		// Both popup buttons act the same for every token.
		onNo(token);
	}
	
	public void ClickOnFood(GameObject food)
	{
		string foodName = food.name;
		
		// COMPROBAR SI LA COMIDA TIENE PEDIDO
		if(activeFoods.Contains(foodName))
		{
			foreach(GameNPC npc in activeNPCs)
			{
				// An order matches when the NPC's speech label text equals the food's name; if no
				// NPC matches, the click does nothing.
				if(npc.messageText.text == foodName)
				{
					GameObject points = (GameObject)Instantiate(gamePoints_prefab);
					points.GetComponent<GamePoints>().Init(food, 1);
					activeNPCs.Remove(npc);
					inactiveNPCs.Add(npc);
					activeFoods.Remove(foodName);
					inactiveFoods.Add(foodName);
					npc.SetState(false);
					sucesses++;

					AudioManager.Instance.PlayFX("fx_success", 0.8f);

					// Leaving right after Remove avoids continuing a foreach over a changed list,
					// which would throw.
					break;
				}
			}
		}
		else
		{
			GameObject points = (GameObject)Instantiate(gamePoints_prefab);
			points.GetComponent<GamePoints>().Init(food, -1);
			// Clicking food nobody ordered counts as a fail, which ends the game on the next
			// Update.
			fails++;
			
			AudioManager.Instance.PlayFX("fx_error", 0.8f);
		}
	}
	
	public void FailNPC(GameNPC npc)
	{
		activeNPCs.Remove(npc);
		inactiveNPCs.Add(npc);
		// The NPC's label text names its food, so that food goes back to the idle pool.
		activeFoods.Remove(npc.messageText.text);
		inactiveFoods.Add(npc.messageText.text);
		npc.SetState(false);
		fails++;
		
		AudioManager.Instance.PlayFX("fx_error", 0.8f);
	}
	
	/// <summary>
	/// Plain int values for gamestate: not initialized, running and finished.
	/// </summary>
	public class GameState
	{
		public const int NOTINIT = 0;
		public const int RUN = 1;
		public const int FINISH = 2;
	}
}
