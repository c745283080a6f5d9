/*
 * Shows the end-of-minigame result and turns the remaining hearts into points and coins. It posts
 * the score and coins to the server and updates the local wallet and HUD coin counter.
 */
using UnityEngine;

public class MiniGameHangManEnd : MonoBehaviour
{
	public GameObject win;
	public GameObject tied;
	public GameObject lose;
	public UILabel HeartsLabel;
	public UILabel PointsLabel;
	public UILabel CoinsLabel;
	public UILabel CoinsLabelShadow;
	
	private float HeartsPointsProportion = 20;
	private float PointsCoinsProportion = 0.4f;

	public void Initialize(int result , int heartsnumber)
	{
		// Result -1 shows lose, 1 win and 0 tie; any other value leaves all three as they were.
		switch(result)
		{
		case -1:
			tied.SetActive(false);
			win.SetActive(false);
			lose.SetActive(true);
			break;
		case 1:
			tied.SetActive(false);
			win.SetActive(true);
			lose.SetActive(false);
			break;
		case 0:
			tied.SetActive(true);
			win.SetActive(false);
			lose.SetActive(false);
			break;
		default:
			break;
		}
		
		HeartsLabel.text = "x"+heartsnumber;
		// Each heart is worth 20 points and each point 0.4 coins, truncated: 4 hearts give 80
		// points and 32 coins.
		int points = (int)(heartsnumber*HeartsPointsProportion);
		PointsLabel.text = string.Empty + points;
		int coins = (int)(points*PointsCoinsProportion);
		CoinsLabel.text = string.Empty + coins;
		CoinsLabelShadow.text = string.Empty + coins;

		Server.postScore(points);
		Server.AddOrSubstractCoins(coins);
		// The local coin total is wallet slot 0 plus the award.
		User.SetCoins( User.GetWallet()[0] + coins );
		
		CoinsCount cCount = HUDManager.Instance.GetCoinsCount();
		if(cCount != null)
		{
			cCount.UpdateCount();
		}

	}

	// Use this for initialization
	void Start ()
	{
	
	}
	
	// Update is called once per frame
	void Update ()
	{
	
	}
}
