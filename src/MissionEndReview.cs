/*
 * Shows the end-of-mission result panel. Init plays applause, stores the coin reward and a
 * listener, and writes the coins, medal and language percentages into the labels. AceptResult
 * credits the coins on the server and in the local wallet, refreshes the HUD coin counter, sends
 * OnFinish to the listener and then destroys the panel.
 */
using UnityEngine;
using System.Collections.Generic;

public class MissionEndReview : MonoBehaviour 
{
	public UILabel Coins;
	public UILabel Medal;
	public UILabel Language;

	public GameObject star_01;
	public GameObject star_02;
	public GameObject star_03;

	private GameObject listener;
	private int coins;

    List<ExerciseData> QuestionPool;

	// Use this for initialization
	void Start () 
	{
	
	}
	
	// Update is called once per frame
	void Update () 
	{
	
	}
    
    public void Init(GameObject listener, int coins, int medal, int language)
    {
        this.coins = coins;
        
        AudioManager.Instance.PlayFX("fx_aplausos",0.8f);
        
         
        this.listener = listener;

        this.Coins.text   = "" + coins;
        this.Medal.text   = "" + medal  + "%";
        this.Language.text= "" + language +"%";
    }
    
    private void AceptResult()
	{
        AudioManager.Instance.PlayFX("fx_button",0.8f);
		Server.AddOrSubstractCoins(this.coins);
		// The local balance is wallet slot 0 plus the reward; 120 + 30 gives 150.
		User.SetCoins(User.GetWallet()[0] + this.coins);

		CoinsCount _coinsCount = HUDManager.Instance.GetCoinsCount();
		if (_coinsCount != null) {
			_coinsCount.UpdateCount();
		}

        if (this.listener != null)
        {
            // DontRequireReceiver avoids an error when the listener has no OnFinish method.
            this.listener.SendMessage("OnFinish", SendMessageOptions.DontRequireReceiver);
        }
		
		// The panel is destroyed only after the listener has been told, so OnFinish runs while the
		// panel still exists.
		DestroyImmediate(this.gameObject);
	}
    
    
    private void Hide(GameObject go)
    {
        NGUITools.SetActive(go,false);
    }
    
    private void Show(GameObject go)
    {
        NGUITools.SetActive(go,true);
    }
}
