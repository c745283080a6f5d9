/*
 * Runs a paid spin-the-wheel mini game: Init fills the start panel, StartGame shows the wheel, and
 * Play spins a physics wheel with random torque. Update waits for the wheel to stop, finds the one
 * section touching the picker and asks the server to apply the net coin change. The success
 * handler stores the new coin total and EndGame shows the reward. The rolling and awaitingResult
 * flags block replays, exits and repeated server calls while a spin or request is in progress.
 */
using UnityEngine;
using System.Collections;
using MiniJSON;
using System.Collections.Generic;

public class MiniGameFortuneWheel : MonoBehaviour 
{
	public GameObject startPanel;
	public GameObject gamePanel;
	public GameObject endPanel;
	public GameObject PortraitPlayer;
	public UILabel coinsLabel;
	public UILabel priceLabel;
	public UILabel rewardLabel;
	public UILabel rewardShadowLabel;
	public UILabel multiplierLabel;
	public Rigidbody2D wheelBody;
	public BoxCollider2D pickerCollider;
	public GameObject buttonVeil;
	public int playPrice = 50;
	public MiniGameFortuneWheelSection[] sections;
	int touchingCount;
	int touchedIndex = -1;
	bool rolling;
	bool awaitingResult;
	
	GameObject listenerGO;
	
	public void Init(GameObject listener)
	{
		startPanel.SetActive(true);
		gamePanel.SetActive(false);
		
		// The veil covers the play button when the first wallet value is below the price.
		if(User.GetWallet()[0] < playPrice)
		{
			buttonVeil.SetActive(true);
		}
		
		priceLabel.text = playPrice.ToString();
		coinsLabel.text = "" + User.GetWallet()[0];
		
		listenerGO = listener;
	}
	
	public void Play()
	{
		if(rolling) return;
		
		rolling = true;
		buttonVeil.SetActive(true);
		// Integer Random.Range excludes its maximum, so the torque is 500 to 1499.
		wheelBody.AddTorque(Random.Range(500, 1500));
	}
	
	void Update()
	{
		if(!rolling || awaitingResult) return;
		if(wheelBody.angularVelocity == 0)
		{
			for(int i = 0; i < sections.Length; i++)
			{
				if(pickerCollider.IsTouching(sections[i].collider))
				{
					touchingCount++;
					touchedIndex = i;
				}
			}
			
			// Two or more touches mean the picker sits on a border, so a tiny torque moves the
			// wheel and the scan repeats next frame; with no touch nothing is sent and the scan
			// also repeats.
			if(touchingCount > 1)
			{
				wheelBody.AddTorque(1);
			}
			if(touchingCount == 1)
			{
				awaitingResult = true;
				Server.addOrSubstractCoinsSuccess += AddOrSubstractCoinsSuccess;
				Server.addOrSubstractCoinsFailed += AddOrSubstractCoinsFailed;
			    // The net change is reward minus price: a price of 50 with multiplier 3 sends
			    // +100, and multiplier 0 sends -50.
			    Server.AddOrSubstractCoins(playPrice * sections[touchedIndex].multiplier - playPrice);
			}
			touchingCount = 0;
		}
	}
	
	public void StartGame()
	{
		startPanel.SetActive(false);
		gamePanel.SetActive(true);
		
		PortraitPlayer.GetComponent<PortraitManager>().SetAppareance(User.GetAppareanceSet() , User.GetGender(), "HUD");
	}
	
	public void ExitGame()
	{
		if(rolling) return;
		listenerGO.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
		Destroy(gameObject);
	}
	
	void AddOrSubstractCoinsSuccess( string result )
	{
        Debug.Log("Coins added success: " + result);

		// Both handlers are removed so later server events for other requests don't reach this
		// wheel.
		Server.addOrSubstractCoinsSuccess -= AddOrSubstractCoinsSuccess;
		Server.addOrSubstractCoinsFailed -= AddOrSubstractCoinsFailed;
		awaitingResult = false;

		IDictionary data = (IDictionary)Json.Deserialize( result );
		User.SetCoins(System.Convert.ToInt32(data["coins"]));
		EndGame();
	}

	void AddOrSubstractCoinsFailed(int errorcode, string message)
	{
		Debug.Log("Coins added FAILED: " + errorcode + " - " + message);
		
		Server.addOrSubstractCoinsSuccess -= AddOrSubstractCoinsSuccess;
		Server.addOrSubstractCoinsFailed -= AddOrSubstractCoinsFailed;
		awaitingResult = false;
		rolling = false;
		buttonVeil.SetActive(false);
	}
	
	public void EndGame()
	{
		rolling = false;
		buttonVeil.SetActive(false);
		
		rewardLabel.text = rewardShadowLabel.text = "" + playPrice * sections[touchedIndex].multiplier;
		multiplierLabel.text = "x " + sections[touchedIndex].multiplier + " = " + playPrice * sections[touchedIndex].multiplier + " " + Localization.instance.Get("Coins_Label");
		
		gamePanel.SetActive(false);
		endPanel.SetActive(true);
	}
}
