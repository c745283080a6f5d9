/*
 * Shows an exercise coin reward and credits it on acceptance. Init plays applause, shows the
 * amount and stores the coins and listener. AceptResult then reports the coins to the server, adds
 * them to wallet entry 0 (e.g. 120 + 30 = 150), and refreshes the HUD counter if one exists.
 * Finally it sends "OnFinish" to the listener and destroys the popup.
 */
using UnityEngine;

public class ExerciseReward : MonoBehaviour {
	public UILabel Coins;
	private GameObject Listener;
    private int coins;
	void Start () {
	
	}
	
	void Update () {
	
	}
	
	public void Init(int coins, GameObject Listener)
	{
		AudioManager.Instance.PlayFX("fx_aplausos",0.8f);
		Coins.text=string.Empty+coins;
		this.Listener=Listener;
        this.coins = coins;
	}
	
    private void AceptResult()
	{
		AudioManager.Instance.PlayFX("fx_button",0.8f);
        Server.AddOrSubstractCoins(coins);
        User.SetCoins(User.GetWallet()[0] + coins);
        CoinsCount currencyCount = HUDManager.Instance.GetCoinsCount();
        if (currencyCount != null)
        {
            currencyCount.UpdateCount();
        }
        if (Listener != null)
            Listener.SendMessage("OnFinish",SendMessageOptions.DontRequireReceiver);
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

    public void FacebookShare()
    {
    }

}
