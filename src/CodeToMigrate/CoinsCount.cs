/*
 * Shows the user's wallet as one label per digit and opens the money purchase popups. Start
 * registers the child ShowHideHUD with the HUD manager and fills the labels. UpdateCount reads
 * bills from wallet slot 0 and notes from slot 1. AddMoreCoins and AddMoreNotes each replace any
 * open popup of either kind with a fresh prefab under Panel.
 */
using UnityEngine;

public class CoinsCount : MonoBehaviour {
	
	public UILabel[] coinsTexts;
	public UILabel[] notesTexts;
	public UISprite coins_icon;

	void Start () {
		HUDManager.Instance.AddManagedHUDElement(this.GetComponentInChildren<ShowHideHUD>());
		
		UpdateCount();	
	}
	
	/// <summary>
	/// Label index 0 takes the last digit: bills of 42 with three labels give "2", "4", "0". Labels
	/// past the digit count show 0, and digits past the label count are not shown.
	/// </summary>
	public void UpdateCount () {
		int[] wallet = User.GetWallet();
		int bills = wallet[0];
		string strBills = bills.ToString();
		int digitsBills = strBills.Length;
		for (int i = 0; i < coinsTexts.Length; i ++) {
			if (i <= digitsBills - 1) {
				int number = digitsBills - i - 1;
				string displayNumber = string.Empty + bills.ToString()[number];
				coinsTexts[i].text = displayNumber;
			}
			else {
				coinsTexts[i].text = string.Empty+0;
			}
		}
		// The coin sound plays on every refresh, including the first one from Start.
		AudioManager.Instance.PlayFX("fx_coin", 0.8f);
		
		int notes = wallet[1];
		string strNotes = notes.ToString();
		int digitsNotes = strNotes.Length;
		for (int i = 0; i < notesTexts.Length; i ++) {
			if (i <= digitsNotes - 1) {
				int number = digitsNotes - i - 1;
				string displayNumber = string.Empty + notes.ToString()[number];
				notesTexts[i].text = displayNumber;
			}
			else {
				notesTexts[i].text = string.Empty+0;
			}
		}
	}

	void Update () {
	
	}
	
	/// <summary>
	/// Both popups are destroyed immediately so that no leftover sharing the new name remains. The
	/// depth is raised by 500 so the popup draws above the panel's other widgets.
	/// </summary>
	public void AddMoreCoins() {
		AudioManager.Instance.PlayFX("fx_coin", 0.8f);
		
		GameObject billForMoney = GameObject.Find("BillForMoney");
		GameObject dollarForBills = GameObject.Find("DollarForBills");
		if (billForMoney != null) {
			DestroyImmediate(billForMoney);
		}
		if (dollarForBills != null) {
			DestroyImmediate(dollarForBills);
		}
		billForMoney = (GameObject)Instantiate(Resources.Load("Prefabs/Money/BillsForMoney"));
		billForMoney.name = "BillForMoney";
		billForMoney.transform.parent = GameObject.Find("Panel").transform;
		billForMoney.transform.localPosition = Vector3.zero;
		billForMoney.transform.localScale = Vector3.one;
		NGUITools.AdjustDepth(billForMoney, 500);
	}
	
	/// <summary>
	/// Same steps as AddMoreCoins, using the DollarForBills prefab.
	/// </summary>
	public void AddMoreNotes() {
		AudioManager.Instance.PlayFX("fx_coin", 0.8f);
		
		GameObject billForMoney = GameObject.Find("BillForMoney");
		GameObject dollarForBills = GameObject.Find("DollarForBills");
		if (billForMoney != null) {
			DestroyImmediate(billForMoney);
		}
		if (dollarForBills != null) {
			DestroyImmediate(dollarForBills);
		}
		dollarForBills = (GameObject)Instantiate(Resources.Load("Prefabs/Money/DollarForBills"));
		dollarForBills.name = "DollarForBills";
		dollarForBills.transform.parent = GameObject.Find("Panel").transform;
		dollarForBills.transform.localPosition = Vector3.zero;
		dollarForBills.transform.localScale = Vector3.one;
		NGUITools.AdjustDepth(dollarForBills, 500);
	}
	
}
